namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// Hands out database handles.
    /// </summary>
    public static class DatabaseFactory
    {
        /// <summary>
        /// Creates a handle with no transaction open. It reads no configuration and does not
        /// throw, so callers may create it before their try block.
        /// </summary>
        public static IDatabase Create()
        {
            return new DatabaseBase(new DbInstance());
        }
    }
}
