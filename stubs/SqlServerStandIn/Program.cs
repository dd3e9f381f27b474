// Stand-in for SQL Server: runs T-SQL script files into a SQLite database file, as sqlcmd runs
// them into a SQL Server database.
namespace SqlServerStandIn
{
    /// <summary>
    /// Runs each script file given after the database file, one batch a file.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: SqlServerStandIn database.db script.sql [script.sql ...]
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                System.Console.Error.WriteLine("usage: SqlServerStandIn database.db script.sql [script.sql ...]");
                return 2;
            }

            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            builder["Database"] = args[0];

            using (StandInConnection connection = new StandInConnection { ConnectionString = builder.ConnectionString })
            {
                connection.Open();

                foreach (string script in args[1..])
                {
                    using (Microsoft.Data.Sqlite.SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = System.IO.File.ReadAllText(script);
                        command.ExecuteNonQuery();
                    }
                }
            }

            return 0;
        }
    }
}
