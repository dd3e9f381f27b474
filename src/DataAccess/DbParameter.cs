namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// A command parameter: its name as written in the command text, such as @EmployeeID, and
    /// its value.
    /// </summary>
    public class DbParameter
    {
        /// <summary>
        /// Creates a parameter with the given name and value.
        /// </summary>
        public DbParameter(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// The parameter's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The parameter's value; null is sent as NULL.
        /// </summary>
        public object Value { get; set; }
    }
}
