namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// The database handle that DatabaseFactory.Create hands out, holding its DbInstance.
    /// </summary>
    public class DatabaseBase : IDatabase
    {
        /// <summary>
        /// Creates a handle over the given instance.
        /// </summary>
        public DatabaseBase(DbInstance database)
        {
            this.Database = database;
        }

        /// <summary>
        /// The instance whose transaction callers roll back when a method fails.
        /// </summary>
        public DbInstance Database { get; private set; }
    }
}
