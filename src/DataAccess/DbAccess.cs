namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// Runs commands through the ADO.NET provider that the host registered with
    /// DbProviderFactories under the configured database type.
    /// </summary>
    public class DbAccess
    {
        private readonly System.Data.Common.DbProviderFactory factory;

        private readonly string connectionString;

        /// <summary>
        /// Finds the provider registered under databaseType and builds the connection string with
        /// that provider's builder. Throws when no provider is registered under that name.
        /// </summary>
        public DbAccess(string databaseType, string server, string database, string user, string password)
        {
            this.factory = System.Data.Common.DbProviderFactories.GetFactory(databaseType);

            System.Data.Common.DbConnectionStringBuilder builder = this.factory.CreateConnectionStringBuilder();
            builder["Server"] = server;
            builder["Database"] = database;
            builder["User ID"] = user;
            builder["Password"] = password;
            this.connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// Opens a connection, runs commandText with parameters bound by name and returns one
        /// dictionary a row, column name to value, a NULL kept as DBNull.Value. When the command
        /// fails, its message goes into errMessage and no rows come back. None of the commands
        /// run here has output parameters, so outputParam comes back as it was given.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> ExecuteToDictionary(DbParameter[] parameters, ref DbParameter[] outputParam, string commandText, ref string errMessage)
        {
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> rows = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

            try
            {
                using (System.Data.Common.DbConnection connection = this.factory.CreateConnection())
                {
                    connection.ConnectionString = this.connectionString;
                    connection.Open();

                    using (System.Data.Common.DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;

                        foreach (DbParameter parameter in parameters)
                        {
                            System.Data.Common.DbParameter bound = command.CreateParameter();
                            bound.ParameterName = parameter.Name;
                            bound.Value = parameter.Value ?? System.DBNull.Value;
                            command.Parameters.Add(bound);
                        }

                        using (System.Data.Common.DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                System.Collections.Generic.Dictionary<string, object> row = new System.Collections.Generic.Dictionary<string, object>();

                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    row[reader.GetName(i)] = reader.GetValue(i);
                                }

                                rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                errMessage = ex.Message;
                rows.Clear();
            }

            return rows;
        }
    }
}
