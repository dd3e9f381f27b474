namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// One database instance and the transaction open on it, if any.
    /// </summary>
    public class DbInstance
    {
        /// <summary>
        /// The transaction open on this instance, or null when none is open.
        /// </summary>
        public System.Data.Common.DbTransaction Transaction { get; set; }

        /// <summary>
        /// Rolls back the open transaction. With none open, it does nothing.
        /// </summary>
        public void RollBackTransaction()
        {
            if (this.Transaction != null)
            {
                this.Transaction.Rollback();
                this.Transaction = null;
            }
        }
    }
}
