// Stand-in for SQL Server: a SQLite command that reads the T-SQL that the library and db/ give.
namespace SqlServerStandIn
{
    /// <summary>
    /// Runs T-SQL on SQLite. It drops dbo. and WITH (NOLOCK), keeps each CREATE PROCEDURE in the
    /// database file, and on EXECUTE name 'a', 'b', ... runs the procedure's body with the quoted
    /// values bound in order to its @parameters.
    /// </summary>
    public class StandInCommand : Microsoft.Data.Sqlite.SqliteCommand
    {
        private static readonly System.Text.RegularExpressions.Regex CreateProcedure = new System.Text.RegularExpressions.Regex(
            @"^(?:\s|--[^\n]*\n)*CREATE\s+PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\b(.*)$",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        private static readonly System.Text.RegularExpressions.Regex ExecuteProcedure = new System.Text.RegularExpressions.Regex(
            @"^\s*EXEC(?:UTE)?\s+(\w+)(.*)$",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        /// <summary>
        /// Reads the command text as T-SQL and runs it. Every way of running a command comes
        /// through here.
        /// </summary>
        public override Microsoft.Data.Sqlite.SqliteDataReader ExecuteReader(System.Data.CommandBehavior behavior)
        {
            string text = System.Text.RegularExpressions.Regex.Replace(this.CommandText, @"\bdbo\.", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"WITH\s*\(\s*NOLOCK\s*\)", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            System.Text.RegularExpressions.Match create = StandInCommand.CreateProcedure.Match(text);
            System.Text.RegularExpressions.Match execute = StandInCommand.ExecuteProcedure.Match(text);

            if (create.Success)
            {
                string names = string.Join(" ", System.Text.RegularExpressions.Regex.Matches(create.Groups[2].Value, @"@\w+"));
                text = "CREATE TABLE IF NOT EXISTS StandInProcedure (Name TEXT PRIMARY KEY, Parameters TEXT, Body TEXT); "
                    + "INSERT OR REPLACE INTO StandInProcedure (Name, Parameters, Body) VALUES (@StandInName, @StandInParameters, @StandInBody)";
                this.Parameters.AddWithValue("@StandInName", create.Groups[1].Value.ToUpperInvariant());
                this.Parameters.AddWithValue("@StandInParameters", names);
                this.Parameters.AddWithValue("@StandInBody", create.Groups[3].Value);
            }
            else if (execute.Success)
            {
                string name = execute.Groups[1].Value;
                string[] names;

                using (Microsoft.Data.Sqlite.SqliteCommand lookup = new Microsoft.Data.Sqlite.SqliteCommand("SELECT Parameters, Body FROM StandInProcedure WHERE Name = @StandInName", this.Connection))
                {
                    lookup.Parameters.AddWithValue("@StandInName", name.ToUpperInvariant());

                    using (Microsoft.Data.Sqlite.SqliteDataReader reader = lookup.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            throw new System.InvalidOperationException("Could not find stored procedure '" + name + "'.");
                        }

                        names = reader.GetString(0).Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                        text = reader.GetString(1);
                    }
                }

                System.Text.RegularExpressions.MatchCollection values = System.Text.RegularExpressions.Regex.Matches(execute.Groups[2].Value, @"'((?:[^']|'')*)'");

                for (int i = 0; i < names.Length && i < values.Count; i++)
                {
                    this.Parameters.AddWithValue(names[i], values[i].Groups[1].Value.Replace("''", "'"));
                }
            }

            this.CommandText = text;
            return base.ExecuteReader(behavior);
        }
    }
}
