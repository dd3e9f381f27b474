/*
 * Checks expected TMToPY results against a database rebuilt for every test. xUnit creates a new
 * instance of this class per test, and its constructor registers SqlServerStandInFactory, reads
 * the SolreraDataAccess section and recreates the database file from the scripts. Each test then
 * adds its rows with Insert, which binds values by position and goes through Run. Last, it calls
 * TMToPY with a personalData dictionary from Employee that covers March 2026.
 */
namespace Tests
{
    /// <summary>
    /// Runs each TMToPY method as the example joins it, on a fresh stand-in database built from the
    /// db/ scripts, with the rows each test needs added through DbAccess.
    /// </summary>
    public class TMToPYTests
    {
        private readonly SoldeVex.PriveBex.Implementation.PRIDANIA.Business.TMToPYVar1.TMToPY tmToPy = new SoldeVex.PriveBex.Implementation.PRIDANIA.Business.TMToPYVar1.TMToPY();

        /// <summary>
        /// Holds the provider name and database file: Run passes all five values to every DbAccess,
        /// and CreateDatabase deletes the file named by Database.
        /// </summary>
        private readonly SoldeVex.PriveBex.Data.Access.DataConfigSection config;

        /// <summary>
        /// Registers the stand-in and builds the database with the schema and the procedure.
        /// </summary>
        public TMToPYTests()
        {
            // Registration must come before the first Run, since DbAccess resolves the provider by
            // this name; it has to match DatabaseType in the configuration section.
            System.Data.Common.DbProviderFactories.RegisterFactory("SqlServerStandIn", SqlServerStandIn.SqlServerStandInFactory.Instance);
            this.config = (SoldeVex.PriveBex.Data.Access.DataConfigSection)System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess");
            // Runs the schema first, then the procedure script, so every test starts from empty
            // tables with the procedure stored.
            this.CreateDatabase("db/schema.sql", "db/CBKTTMTOPYQUOTAEMP.sql");
        }

        [Xunit.Fact]
        public void GetTotalWorkDay_CountsCalendarWorkDaysInsidePeriod()
        {
            this.Insert("PHRTMDAYTYP", "W", "WORK");
            this.Insert("PHRTMDAYTYP", "OFF", "OFF");
            this.Insert("PHRPA0125", "E1", "2026-03-02", "2026-03-02", "W");
            this.Insert("PHRPA0125", "E1", "2026-03-03", "2026-03-03", "W");
            this.Insert("PHRPA0125", "E1", "2026-03-04", "2026-03-04", "OFF");
            this.Insert("PHRPA0125", "E1", "2026-02-28", "2026-03-02", "W");
            this.Insert("PHRPA0125", "E1", "2026-03-31", "2026-04-01", "W");
            this.Insert("PHRPA0125", "E2", "2026-03-05", "2026-03-05", "W");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-03-06", "W");

            // Expects 2: only the W days 2026-03-02 and 2026-03-03 count, while the OFF day, the
            // two rows crossing the period's start or end, E2's day and the schedule row are all
            // left out.
            Xunit.Assert.Equal("2", this.tmToPy.GetTotalWorkDay(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetTotalWorkDay_FallsBackToScheduleWhenCalendarHasNoWorkDay()
        {
            this.Insert("PHRTMDAYTYP", "W", "WORK");
            this.Insert("PHRTMDAYTYP", "OFF", "OFF");
            this.Insert("PHRPA0125", "E1", "2026-03-02", "2026-03-02", "OFF");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-03-01", "W");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-03-31", "W");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-03-04", "OFF");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-02-28", "W");
            this.Insert("PHRTMWSCAL", "0001", "NORM", "2026-04-01", "W");
            this.Insert("PHRTMWSCAL", "0002", "NORM", "2026-03-05", "W");
            this.Insert("PHRTMWSCAL", "0001", "SHIFT", "2026-03-06", "W");

            // The calendar holds only an OFF day, and the expected 2 comes from the 0001 NORM
            // schedule days 2026-03-01 and 2026-03-31; the OFF day, the days outside March, the
            // 0002 row and the SHIFT row do not count.
            Xunit.Assert.Equal("2", this.tmToPy.GetTotalWorkDay(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetAbsenceTypeCutiTahunan_ReadsSetting()
        {
            this.InsertSettings();

            Xunit.Assert.Equal("AL", this.tmToPy.GetAbsenceTypeCutiTahunan(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetAbsenceTypeCutiBesar_ReadsSetting()
        {
            this.InsertSettings();

            Xunit.Assert.Equal("LSL", this.tmToPy.GetAbsenceTypeCutiBesar(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetAmountBaseCutiTahunan_SumsCumulationWagesCoveringPeriod()
        {
            this.InsertSettings();
            this.InsertWages();

            // From InsertWages: BASIC 5,000,000 plus ALLOW 1,000,000 in the CT cumulation; OVT
            // belongs to none, and neither BONUS row spans all of 2026-03-01 to 2026-03-31.
            Xunit.Assert.Equal("6000000", this.tmToPy.GetAmountBaseCutiTahunan(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetAmountBaseCutiBesar_SumsItsOwnCumulation()
        {
            this.InsertSettings();
            this.InsertWages();

            // Only BASIC is in CB, so the expected base is its 5,000,000.
            Xunit.Assert.Equal("5000000", this.tmToPy.GetAmountBaseCutiBesar(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetQuotaTakenCutiTahunan_ReadsQuotaOfItsAbsenceType()
        {
            this.InsertSettings();
            // An AL row for E1 and PERM that starts on 2026-03-02 with 9 taken; the expected 4
            // comes from the InsertQuota row, so this one must not be read.
            this.Insert("CBKTTMTOPYQUOTA", "E1", "PERM", "AL", "12", "2026-03-02", "2026-12-31", 12, 9);
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            Xunit.Assert.Equal("4", this.tmToPy.GetQuotaTakenCutiTahunan(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetQuotaTakenCutiBesar_ReadsQuotaOfItsAbsenceType()
        {
            this.InsertSettings();
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            // InsertQuota gives AL 4 taken and LSL 5 taken; the LSL absence type from the settings
            // selects 5.
            Xunit.Assert.Equal("5", this.tmToPy.GetQuotaTakenCutiBesar(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetQuotaTaken_LastEmployeeTypeSettingWithQuotaWins()
        {
            this.InsertSettings();
            // CONT and TEMP are added after PERM; E1 has quota rows for PERM (4) and CONT (2) but
            // none for TEMP, and the expected 2 is CONT's.
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN", "CONT", "12");
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN", "TEMP", "12");
            this.InsertQuota("E1", "PERM", 12, 4, 5);
            this.InsertQuota("E1", "CONT", 12, 2, 5);

            Xunit.Assert.Equal("2", this.tmToPy.GetQuotaTakenCutiTahunan(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetTotalCutiTahunan_PaysTakenTwelfthsOfBase()
        {
            this.InsertSettings();
            this.InsertWages();
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            // Expected 2,000,000 from a CT base of 6,000,000 and 4 AL taken against a quota of 12.
            Xunit.Assert.Equal("2000000", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetTotalCutiBesar_PaysTakenTwelfthsOfBaseTripled()
        {
            this.InsertSettings();
            this.InsertWages();
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            // Expected 6,250,000 from a CB base of 5,000,000 and 5 LSL taken against a quota of
            // 12.
            Xunit.Assert.Equal("6250000", this.tmToPy.GetTotalCutiBesar(TMToPYTests.Employee("E1")));
        }

        [Xunit.Fact]
        public void GetTotalCutiTahunan_FollowsQuotaRules()
        {
            this.InsertSettings();
            this.InsertEmployees();

            // All four share a base of 1,200,000 and differ only in quota and taken count, so
            // these results pin how those two values apply; E4's quota of 13 is expected to give
            // 0.
            Xunit.Assert.Equal("1200000", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E1")));
            Xunit.Assert.Equal("300000", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E2")));
            Xunit.Assert.Equal("1200000", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E3")));
            Xunit.Assert.Equal("0", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E4")));
        }

        [Xunit.Fact]
        public void GetTotalCutiBesar_FollowsQuotaRules()
        {
            this.InsertSettings();
            this.InsertEmployees();

            // Each CB total is three times the CT total the test above expects for the same
            // employee.
            Xunit.Assert.Equal("3600000", this.tmToPy.GetTotalCutiBesar(TMToPYTests.Employee("E1")));
            Xunit.Assert.Equal("900000", this.tmToPy.GetTotalCutiBesar(TMToPYTests.Employee("E2")));
            Xunit.Assert.Equal("3600000", this.tmToPy.GetTotalCutiBesar(TMToPYTests.Employee("E3")));
            Xunit.Assert.Equal("0", this.tmToPy.GetTotalCutiBesar(TMToPYTests.Employee("E4")));
        }

        [Xunit.Fact]
        public void MissingSettingsOrWages_GiveEmptyAbsenceTypeAndZeroAmounts()
        {
            // The same dictionary serves all six calls while no PCMEPGENPARAM row exists, so wages
            // and quotas alone must give empty absence types and zeros.
            System.Collections.Generic.Dictionary<string, object> employee = TMToPYTests.Employee("E1");
            this.InsertWages();
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            Xunit.Assert.Equal(string.Empty, this.tmToPy.GetAbsenceTypeCutiTahunan(employee));
            Xunit.Assert.Equal(string.Empty, this.tmToPy.GetAbsenceTypeCutiBesar(employee));
            Xunit.Assert.Equal("0", this.tmToPy.GetAmountBaseCutiTahunan(employee));
            Xunit.Assert.Equal("0", this.tmToPy.GetAmountBaseCutiBesar(employee));
            Xunit.Assert.Equal("0", this.tmToPy.GetQuotaTakenCutiTahunan(employee));
            Xunit.Assert.Equal("0", this.tmToPy.GetTotalCutiBesar(employee));

            // With settings present, E2 still has no PHRPA0004 rows, so both bases are expected to
            // be 0.
            this.InsertSettings();

            Xunit.Assert.Equal("0", this.tmToPy.GetAmountBaseCutiTahunan(TMToPYTests.Employee("E2")));
            Xunit.Assert.Equal("0", this.tmToPy.GetAmountBaseCutiBesar(TMToPYTests.Employee("E2")));
        }

        [Xunit.Fact]
        public void MissingProcedure_GivesZero()
        {
            // Recreates the file from the schema only, so the CBKTTMTOPYQUOTAEMP script never
            // runs; both calls must return 0 rather than throw.
            this.CreateDatabase("db/schema.sql");
            this.InsertSettings();
            this.InsertWages();
            this.InsertQuota("E1", "PERM", 12, 4, 5);

            Xunit.Assert.Equal("0", this.tmToPy.GetQuotaTakenCutiBesar(TMToPYTests.Employee("E1")));
            Xunit.Assert.Equal("0", this.tmToPy.GetTotalCutiTahunan(TMToPYTests.Employee("E1")));
        }

        private static System.Collections.Generic.Dictionary<string, object> Employee(string employeeID)
        {
            System.Collections.Generic.Dictionary<string, object> personalData = new System.Collections.Generic.Dictionary<string, object>();
            personalData["EmployeeID"] = employeeID;
            // The period is all of March 2026; the dates in the inserted rows are placed in and
            // around it.
            personalData["Column1"] = "2026-03-01";
            personalData["Column2"] = "2026-03-31";
            personalData["WorkScheduleType"] = "NORM";
            return personalData;
        }

        private void CreateDatabase(params string[] scripts)
        {
            // File.Delete does nothing when the file is absent, so the first test works the same
            // as later ones.
            System.IO.File.Delete(this.config.Database);

            foreach (string script in scripts)
            {
                // Each script goes in as one command; a script starting with CREATE PROCEDURE is
                // stored by StandInCommand rather than run.
                this.Run(System.IO.File.ReadAllText(script));
            }
        }

        private void InsertSettings()
        {
            // The third column is NULL for the absence-type and base rows and 12 for the PERM
            // employee-type rows.
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTITAHUNAN_ABSTYPE", "AL", null);
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTITAHUNAN_BASE", "CT", null);
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN", "PERM", "12");
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTIBESAR_ABSTYPE", "LSL", null);
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTIBESAR_BASE", "CB", null);
            this.Insert("PCMEPGENPARAM", "CTTP_PRIDANIA_CUTIBESAR_EMPTYPE_BULAN", "PERM", "12");
        }

        /// <summary>
        /// E1's wages: 6,000,000 in the CT cumulation, 5,000,000 of it also in CB, and wages that
        /// are left out: one of no cumulation and two that do not cover the whole period.
        /// </summary>
        private void InsertWages()
        {
            this.Insert("PHRPYCU0305", "BASIC", "CT");
            this.Insert("PHRPYCU0305", "ALLOW", "CT");
            this.Insert("PHRPYCU0305", "BONUS", "CT");
            this.Insert("PHRPYCU0305", "BASIC", "CB");
            this.Insert("PHRPA0004", "E1", "BASIC", "2026-01-01", "2026-12-31", "5000000");
            this.Insert("PHRPA0004", "E1", "ALLOW", "2026-03-01", "2026-03-31", "1000000");
            this.Insert("PHRPA0004", "E1", "OVT", "2026-01-01", "2026-12-31", "700000");
            this.Insert("PHRPA0004", "E1", "BONUS", "2026-03-02", "2026-12-31", "300000");
            this.Insert("PHRPA0004", "E1", "BONUS", "2026-01-01", "2026-03-30", "400000");
        }

        /// <summary>
        /// Employees with a base of 1,200,000 in both cumulations: E1 takes 6 of 12, E2 3 of 10,
        /// E3 6 of 10 and E4 8 of 13.
        /// </summary>
        private void InsertEmployees()
        {
            // Only BASIC feeds both cumulations, so each employee's base is exactly the 1,200,000
            // wage.
            this.Insert("PHRPYCU0305", "BASIC", "CT");
            this.Insert("PHRPYCU0305", "BASIC", "CB");
            string[] employees = new string[] { "E1", "E2", "E3", "E4" };
            int[] quotaEmp = new int[] { 12, 10, 10, 13 };
            int[] quotaTaken = new int[] { 6, 3, 6, 8 };

            for (int i = 0; i < employees.Length; i++)
            {
                this.Insert("PHRPA0004", employees[i], "BASIC", "2026-01-01", "2026-12-31", "1200000");
                // Both absence types get the same taken count, so the two FollowsQuotaRules tests
                // differ only in the absence type and cumulation read.
                this.InsertQuota(employees[i], "PERM", quotaEmp[i], quotaTaken[i], quotaTaken[i]);
            }
        }

        private void InsertQuota(string employeeID, string employeeType, int quotaEmp, int takenTahunan, int takenBesar)
        {
            // Positional values: employee, type, absence type, a fixed 12, all of 2026, quotaEmp,
            // then the taken count; AL rows carry takenTahunan and LSL rows takenBesar.
            this.Insert("CBKTTMTOPYQUOTA", employeeID, employeeType, "AL", "12", "2026-01-01", "2026-12-31", quotaEmp, takenTahunan);
            this.Insert("CBKTTMTOPYQUOTA", employeeID, employeeType, "LSL", "12", "2026-01-01", "2026-12-31", quotaEmp, takenBesar);
        }

        private void Insert(string table, params object[] values)
        {
            SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                // Names @p0, @p1 and so on fill VALUES in order, so values must follow the table's
                // column order; a null value is bound as DBNull.
                parameters[i] = new SoldeVex.PriveBex.Data.Access.DbParameter("@p" + i, values[i]);
            }

            // StandInCommand drops the dbo. prefix before SQLite sees the text; the table name is
            // joined into the text, while the values stay bound.
            this.Run("INSERT INTO dbo." + table + " VALUES (" + string.Join(", ", System.Linq.Enumerable.Select(parameters, p => p.Name)) + ")", parameters);
        }

        private void Run(string commandText, params SoldeVex.PriveBex.Data.Access.DbParameter[] parameters)
        {
            // A new DbAccess per command, so each command opens and closes its own connection.
            SoldeVex.PriveBex.Data.Access.DbAccess dbAccess = new SoldeVex.PriveBex.Data.Access.DbAccess(this.config.DatabaseType, this.config.Server, this.config.Database, this.config.User, this.config.Password);
            SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
            string errMessage = string.Empty;

            dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText, ref errMessage);
            // ExecuteToDictionary catches failures and reports them only through errMessage, so
            // this assertion is what makes a failed insert or script stop the test.
            Xunit.Assert.Equal(string.Empty, errMessage);
        }
    }
}
