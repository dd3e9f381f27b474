// Stand-in for SQL Server: a SQLite connection that reads a SQL Server connection string and
// gives SQLite the SQL Server functions that the library's queries call.
namespace SqlServerStandIn
{
    /// <summary>
    /// A SQLite connection to the file named by the Database keyword. Server, User ID and
    /// Password are not needed by SQLite and are left unused.
    /// </summary>
    public class StandInConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        /// <summary>
        /// Creates the connection and gives it CONVERT, DECIMAL and SDE.
        /// </summary>
        public StandInConnection()
        {
            // DECIMAL(p, s) stands for its scale, so that CONVERT(DECIMAL(p, s), x) rounds x to s
            // places, half away from zero as SQL Server does. NULL stays NULL.
            this.CreateFunction<long, long, long>("DECIMAL", (precision, scale) => scale, true);
            this.CreateFunction<long, object, object>("CONVERT", (scale, value) => StandInConnection.Round(value, scale), true);

            // The stand-in keeps amounts plain, so there is nothing to decrypt: the amount comes
            // back unchanged and the key is not used.
            this.CreateFunction<object, string, object>("SDE", (amount, key) => amount, true);
        }

        /// <summary>
        /// Takes a SQL Server connection string and opens the SQLite file named by its Database.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }

            set
            {
                System.Data.Common.DbConnectionStringBuilder given = new System.Data.Common.DbConnectionStringBuilder();
                given.ConnectionString = value;
                object database;

                Microsoft.Data.Sqlite.SqliteConnectionStringBuilder sqlite = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder();
                sqlite.DataSource = given.TryGetValue("Database", out database) ? database.ToString() : string.Empty;
                sqlite.Pooling = false;
                base.ConnectionString = sqlite.ToString();
            }
        }

        /// <summary>
        /// Creates a command that reads SQL Server's SQL.
        /// </summary>
        public override Microsoft.Data.Sqlite.SqliteCommand CreateCommand()
        {
            return new StandInCommand { Connection = this };
        }

        private static object Round(object value, long scale)
        {
            if (value == null || value is System.DBNull)
            {
                return null;
            }

            decimal rounded = System.Math.Round(System.Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture), (int)scale, System.MidpointRounding.AwayFromZero);

            if (scale == 0)
            {
                return (long)rounded;
            }

            return (double)rounded;
        }
    }
}
