// Stand-in for SQL Server, which these machines cannot run. It is no part of the library: the
// host registers it with DbProviderFactories where a SQL Server host registers its SQL Server
// provider, and the library's SQL runs on a SQLite file instead.
namespace SqlServerStandIn
{
    /// <summary>
    /// The stand-in's provider factory: connections over SQLite and a plain connection string
    /// builder that takes the keywords of a SQL Server connection string.
    /// </summary>
    public sealed class SqlServerStandInFactory : System.Data.Common.DbProviderFactory
    {
        /// <summary>
        /// The one factory, to register with DbProviderFactories.
        /// </summary>
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        /// <summary>
        /// Creates a stand-in connection.
        /// </summary>
        public override System.Data.Common.DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        /// <summary>
        /// Creates a builder that keeps Server, Database, User ID and Password as given.
        /// </summary>
        public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new System.Data.Common.DbConnectionStringBuilder();
        }
    }
}
