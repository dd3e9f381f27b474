/*
 * Runs the TMToPY calculations once from the command line. It registers SqlServerStandInFactory
 * under a provider name and fills one personalData dictionary with the employee and period from
 * the arguments. It then passes that same dictionary to each TMToPY method in turn and prints each
 * result as text.
 */
namespace Example
{
    /// <summary>
    /// Does the payroll engine's part: registers the database provider, builds the employee's
    /// personalData and prints the answer of each TMToPY method.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: Example EmployeeID periodStart periodEnd WorkScheduleType, dates as yyyy-MM-dd.
        /// </summary>
        public static int Main(string[] args)
        {
            // Three arguments are required; the fourth, WorkScheduleType, is optional and becomes
            // an empty string below.
            if (args.Length < 3)
            {
                System.Console.Error.WriteLine("usage: Example EmployeeID periodStart periodEnd WorkScheduleType");
                return 2;
            }

            // DbAccess looks its provider up by this name through DbProviderFactories.GetFactory,
            // so the name must equal the configured DatabaseType and be registered before any
            // query runs.
            System.Data.Common.DbProviderFactories.RegisterFactory("SqlServerStandIn", SqlServerStandIn.SqlServerStandInFactory.Instance);

            System.Collections.Generic.Dictionary<string, object> personalData = new System.Collections.Generic.Dictionary<string, object>();
            personalData["EmployeeID"] = args[0];
            // Column1 and Column2 take the period start and end as given, as unparsed strings.
            personalData["Column1"] = args[1];
            personalData["Column2"] = args[2];
            personalData["WorkScheduleType"] = args.Length > 3 ? args[3] : string.Empty;

            SoldeVex.PriveBex.Implementation.PRIDANIA.Business.TMToPYVar1.TMToPY tmToPy = new SoldeVex.PriveBex.Implementation.PRIDANIA.Business.TMToPYVar1.TMToPY();
            System.Console.WriteLine("GetTotalWorkDay: " + tmToPy.GetTotalWorkDay(personalData));
            System.Console.WriteLine("GetAbsenceTypeCutiTahunan: " + tmToPy.GetAbsenceTypeCutiTahunan(personalData));
            System.Console.WriteLine("GetAmountBaseCutiTahunan: " + tmToPy.GetAmountBaseCutiTahunan(personalData));
            System.Console.WriteLine("GetQuotaTakenCutiTahunan: " + tmToPy.GetQuotaTakenCutiTahunan(personalData));
            System.Console.WriteLine("GetTotalCutiTahunan: " + tmToPy.GetTotalCutiTahunan(personalData));
            System.Console.WriteLine("GetAbsenceTypeCutiBesar: " + tmToPy.GetAbsenceTypeCutiBesar(personalData));
            System.Console.WriteLine("GetAmountBaseCutiBesar: " + tmToPy.GetAmountBaseCutiBesar(personalData));
            System.Console.WriteLine("GetQuotaTakenCutiBesar: " + tmToPy.GetQuotaTakenCutiBesar(personalData));
            System.Console.WriteLine("GetTotalCutiBesar: " + tmToPy.GetTotalCutiBesar(personalData));
            return 0;
        }
    }
}
