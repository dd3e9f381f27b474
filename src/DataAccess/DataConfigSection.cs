namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// The "SolreraDataAccess" configuration section: the name of the ADO.NET provider that the
    /// host registered, and where that provider finds the database.
    /// </summary>
    public class DataConfigSection : System.Configuration.ConfigurationSection
    {
        /// <summary>
        /// The name under which the host registered the provider with DbProviderFactories.
        /// </summary>
        [System.Configuration.ConfigurationProperty("DatabaseType", IsRequired = true)]
        public string DatabaseType
        {
            get
            {
                return (string)this["DatabaseType"];
            }
        }

        /// <summary>
        /// The database server.
        /// </summary>
        [System.Configuration.ConfigurationProperty("Server", DefaultValue = "")]
        public string Server
        {
            get
            {
                return (string)this["Server"];
            }
        }

        /// <summary>
        /// The database on that server.
        /// </summary>
        [System.Configuration.ConfigurationProperty("Database", DefaultValue = "")]
        public string Database
        {
            get
            {
                return (string)this["Database"];
            }
        }

        /// <summary>
        /// The login name.
        /// </summary>
        [System.Configuration.ConfigurationProperty("User", DefaultValue = "")]
        public string User
        {
            get
            {
                return (string)this["User"];
            }
        }

        /// <summary>
        /// The login password.
        /// </summary>
        [System.Configuration.ConfigurationProperty("Password", DefaultValue = "")]
        public string Password
        {
            get
            {
                return (string)this["Password"];
            }
        }
    }
}
