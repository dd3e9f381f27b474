namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// A database handle, as DatabaseFactory.Create hands it out.
    /// </summary>
    public interface IDatabase
    {
    }
}
