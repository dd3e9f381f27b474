/*
 * Computes working-day counts and leave amounts for payroll from time-management and payroll
 * tables, running raw SQL through a new DbAccess in each public method. Query values come from the
 * personalData dictionary, whose EmployeeID, Column1 and Column2 entries bound the period, and
 * from PCMEPGENPARAM settings, and each passes through EscapeSql before going into a quoted
 * literal. The Cuti Tahunan and Cuti Besar methods mirror each other: an absence-type lookup and
 * an amount base feed the stored procedure CBKTTMTOPYQUOTAEMP, whose QuotaEmp and QuotaTaken
 * columns decide the prorated total. The total methods call the other methods, so one total
 * creates several DbAccess instances and reads the same settings repeatedly. Exceptions are caught
 * inside each method and never reach the caller.
 */
using System;
using System.Linq;

namespace SoldeVex.PriveBex.Implementation.PRIDANIA.Business.TMToPYVar1
{
    /// <summary>
    /// Links time management to payroll. Every public method opens its own DbAccess from the
    /// "SolreraDataAccess" config section and returns its answer as a string. Callers parse these
    /// strings back, as GetTotalCutiTahunan and GetTotalCutiBesar do with the amount base.
    /// </summary>
    public class TMToPY
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal; for
        /// example a'b becomes a''b. Callers pass the result of ToString, so a null dictionary
        /// value fails at that ToString call before reaching here.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Get Total Work Day for Time Management calc
        /// </summary>
        public string GetTotalWorkDay(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            // Stays empty unless one of the two counts below completes, and it is the only value
            // this method returns.
            string summary = string.Empty;
            // In this method it is used only by the catch block's RollBackTransaction call; the
            // queries themselves run through dbAccess.
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();
            // Read outside the try block; if the section is missing, the as cast yields null and
            // the failure surfaces when DbAccess is constructed inside the try.
            var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
            System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
            System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result2 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

            try
            {

                string errMessage = string.Empty;

                // No bound parameters are used; every value is spliced into the SQL text, which is
                // why each one goes through EscapeSql first.
                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();

                // Built from the config section on every call; no DbAccess is shared between
                // methods, so nested calls create their own.
                var dbAccess = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                // Cek data calendar import.
                string query
                    = (" SELECT * FROM dbo.PHRPA0125 WITH ( NOLOCK )  "
                        + " WHERE EmployeeID = '" + EscapeSql(personalData["EmployeeID"].ToString()) + "' "
                        + " AND StartDate >= '" + EscapeSql(personalData["Column1"].ToString()) + "'"
                        + " AND EndDate <= '" + EscapeSql(personalData["Column2"].ToString()) + "' "
                        + " AND DayType IN (SELECT DayType FROM  dbo.PHRTMDAYTYP WHERE Flag = 'WORK') ");

                // The filter keeps only rows lying wholly inside the period, with StartDate on or
                // after Column1 and EndDate on or before Column2, and only day types flagged WORK.
                commandText.Append(query);

                // Each returned dictionary is one row; only the number of rows is used, not their
                // columns.
                result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                
                // A non-empty employee calendar wins, and the schedule calendar is read only when
                // it has no matching rows, so the two sources are never added together.
                if (result1.Count() > 0)
                {
                    // For example, 22 matching calendar rows give "22".
                    summary = result1.Count().ToString();
                }
                else 
                {
                    //Cek data master import.
                    parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                    // outputParam is passed by ref and the call may replace it, so fresh empty
                    // arrays are set before the second query.
                    outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                    // A new builder is needed because Append would otherwise add this query after
                    // the first one in the same command text.
                    commandText = new System.Text.StringBuilder();
                    // Reads the generic work schedule by WorkScheduleType, with DateSpecified
                    // bounded inclusively at both ends by Column1 and Column2, so personalData
                    // must also carry a WorkScheduleType entry.
                    query
                        = (" SELECT * FROM dbo.PHRTMWSCAL WITH ( NOLOCK )  "
                            + " WHERE Country = '0001' "
                            + " AND WorkScheduleType = '" + EscapeSql(personalData["WorkScheduleType"].ToString()) + "' "
                            + " AND DateSpecified >= '" + EscapeSql(personalData["Column1"].ToString()) + "'"
                            + " AND DateSpecified <= '" + EscapeSql(personalData["Column2"].ToString()) + "' "
                            + " AND DayType IN (SELECT DayType FROM  dbo.PHRTMDAYTYP WHERE Flag = 'WORK') ");

                    commandText.Append(query);

                    result2 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                    // Assigned even when no rows match, so a completed fallback returns "0" rather
                    // than an empty string; with no rows in either table the result is "0".
                    summary = result2.Count().ToString();
                }
            }
            catch (System.Exception ex)
            {
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            // An empty string here means an exception was caught, for example a missing
            // personalData key, not a zero count.
            return summary;
        }

        /// <summary>
        /// Get Absence Type for "Cuti Tahunan"
        /// </summary>
        public string GetAbsenceTypeCutiTahunan(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            string result = string.Empty;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> absType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                // DISTINCT collapses repeated setting values; if several distinct values exist,
                // only the first row returned is used below.
                string queryAbsType
                 = " SELECT DISTINCT Value1 FROM dbo.PCMEPGENPARAM WITH (NOLOCK) "
                    + "WHERE Parameter = 'CTTP_PRIDANIA_CUTITAHUNAN_ABSTYPE' ";

                commandText.Append(queryAbsType);
                absType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                var absTypes = absType.FirstOrDefault();

                // Count here counts the columns of the first row, so it is above zero whenever
                // that row exists.
                if (absTypes.Count() > 0)
                {
                    result = absTypes["Value1"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the try block lands here; once the rollback call returns, the
                // method returns result as it stood, so callers get an empty string instead of an
                // error.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            // GetQuotaTakenCutiTahunan and GetTotalCutiTahunan pass this value unchanged as the
            // fifth procedure argument, an empty string included.
            return result;
        }

        /// <summary>
        /// Sums the employee's wage records in PHRPA0004 whose wage type belongs to the cumulation
        /// named by the CTTP_PRIDANIA_CUTITAHUNAN_BASE setting, and returns the sum as a decimal
        /// string, "0" when nothing applies.
        /// </summary>
        public string GetAmountBaseCutiTahunan(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> base1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                // SELECT * is used because the amount query later reads the Value1 column from
                // this row.
                string query
                 = " SELECT DISTINCT * FROM dbo.PCMEPGENPARAM WITH (NOLOCK) "
                    + " WHERE Parameter = 'CTTP_PRIDANIA_CUTITAHUNAN_BASE' ";

                commandText.Append(query);
                base1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                // Only the first setting row is used if several exist.
                var base1s = base1.FirstOrDefault();

                // Without the CTTP_PRIDANIA_CUTITAHUNAN_BASE setting there is no cumulation to
                // filter on, so the amount stays 0.
                if (base1s != null)
                {
                    //- Amount Base Cuti Tahunan
                    parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                    outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                    commandText = new System.Text.StringBuilder();
                    System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                    // Unlike GetTotalWorkDay, wage records must cover the whole period, with
                    // StartDate on or before Column1 and EndDate on or after Column2. The WHERE
                    // filter on b.WageTypeCum drops rows without a matching cumulation entry, so
                    // the left join acts as an inner join. The DECIMAL(18,0) casts and ROUND leave
                    // the amount with no fractional part.
                    string queryAmount
                        = string.Format((" SELECT DISTINCT CONVERT(DECIMAL(18,0),ROUND(SUM(CONVERT(DECIMAL(18, 0), dbo.SDE(a.Amount, 'SDE_KEY_PLACEHOLDER'))) ,0)) AS amount "
                                        + " FROM dbo.PHRPA0004 AS a "
                                        + " LEFT JOIN PHRPYCU0305 AS b "
                                        + " ON a.WageType = b.WageType "
                                        + " WHERE  a.EmployeeID = '{0}' "
                                        + " AND a.StartDate <= '{1}' "
                                        + " AND a.EndDate >= '{2}' "
                                        + " AND b.WageTypeCum = '{3}' "), EscapeSql(personalData["EmployeeID"].ToString()),
                                        EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(base1s["Value1"].ToString()));

                    commandText.Append(queryAmount);
                    result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                    var result1s = result1.FirstOrDefault();

                    if (result1s != null)
                    {
                        // An empty string form of amount, which a NULL sum over no rows may give,
                        // keeps result at 0 instead of letting Convert.ToDecimal throw a
                        // FormatException on empty text.
                        if (result1s["amount"].ToString() != "")
                        {
                            result = Convert.ToDecimal(result1s["amount"].ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions end here; after the rollback call the method returns result as it
                // stood, 0 if the amount had not yet been read.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            // Formatted with the current culture; GetTotalCutiTahunan parses it back with
            // Convert.ToDecimal under the same culture, so the value survives the round trip.
            return result.ToString();
        }

        /// <summary>
        /// Reads employee-type and month pairs from CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN and,
        /// for each pair, asks CBKTTMTOPYQUOTAEMP for the employee's quota row, returning its
        /// QuotaTaken as a decimal string.
        /// </summary>
        public string GetQuotaTakenCutiTahunan(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                // Fetched once before the loop through a separate DbAccess; if no absence type was
                // read, an empty string is passed to the procedure.
                string absenceType = this.GetAbsenceTypeCutiTahunan(personalData);
                
                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> empType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                // Every matching setting row is used here, one procedure call per row, not just
                // the first row.
                string query 
                    = "SELECT Value1, Value2 FROM dbo.PCMEPGENPARAM WHERE Parameter = 'CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN'";

                commandText.Append(query);

                empType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                // With no setting rows the loop is skipped and "0" is returned.
                if (empType.Count() > 0)
                {
                    foreach (var empTypes in empType)
                    {
                        var type = empTypes["Value1"].ToString();
                        var month = empTypes["Value2"].ToString();

                        parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                        outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                        commandText = new System.Text.StringBuilder();
                        System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                        // Arguments, in order: EmployeeID, Column1, Column2, the employee type and
                        // the month from the setting row, with the absence type between those last
                        // two; each is escaped and quoted as a string literal.
                        string queryAmount
                            = string.Format(" EXECUTE CBKTTMTOPYQUOTAEMP '{0}', '{1}', '{2}', '{3}', '{4}', '{5}' ", EscapeSql(personalData["EmployeeID"].ToString()),
                                            EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(type), EscapeSql(absenceType), EscapeSql(month));
                        
                        commandText.Append(queryAmount);
                        result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                        var data = result1.FirstOrDefault();

                        if (data != null)
                        {
                            // Each row that yields data overwrites result, so the value from the
                            // last such setting row is returned; rows giving 2 and then 5 return
                            // "5".
                            result = Convert.ToDecimal(data["QuotaTaken"].ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any iteration stops the loop here, and the QuotaTaken from earlier
                // iterations is returned if the rollback call completes.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            // Returns "0" when there are no setting rows or the procedure returns no data.
            return result.ToString();
        }

        /// <summary>
        /// Computes the prorated annual leave amount. For each employee-type setting row it runs
        /// CBKTTMTOPYQUOTAEMP, and when a row comes back it pays QuotaTaken twelfths of the amount
        /// base, capped at the full base once QuotaTaken reaches 6.
        /// </summary>
        public string GetTotalCutiTahunan(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                // The loop repeats the query of GetQuotaTakenCutiTahunan but also reads QuotaEmp,
                // which that method does not return.
                string absenceType = this.GetAbsenceTypeCutiTahunan(personalData);

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> empType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                string query
                    = "SELECT Value1, Value2 FROM dbo.PCMEPGENPARAM WHERE Parameter = 'CTTP_PRIDANIA_CUTITAHUNAN_EMPTYPE_BULAN'";

                commandText.Append(query);

                empType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                if (empType.Count() > 0)
                {
                    // Each setting row with data overwrites result, so the figure for the last
                    // such row is returned.
                    foreach (var empTypes in empType)
                    {
                        var type = empTypes["Value1"].ToString();
                        var month = empTypes["Value2"].ToString();

                        parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                        outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                        commandText = new System.Text.StringBuilder();
                        System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                        string queryAmount
                            = string.Format(" EXECUTE CBKTTMTOPYQUOTAEMP '{0}', '{1}', '{2}', '{3}', '{4}', '{5}' ", EscapeSql(personalData["EmployeeID"].ToString()),
                                            EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(type), EscapeSql(absenceType), EscapeSql(month));

                        commandText.Append(queryAmount);
                        result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                        var data = result1.FirstOrDefault();

                        if (data != null)
                        {
                            // Both columns must hold numeric text; an empty value makes
                            // Convert.ToDecimal throw and sends control to the catch block, which
                            // keeps any earlier result.
                            decimal quotaEmp = Convert.ToDecimal(data["QuotaEmp"].ToString());
                            decimal quotaTaken = Convert.ToDecimal(data["QuotaTaken"].ToString());
                            // Called again for every row with data, creating further DbAccess
                            // instances and repeating the base queries, although the base depends
                            // only on personalData.
                            decimal amountBase = Convert.ToDecimal(this.GetAmountBaseCutiTahunan(personalData));

                            // QuotaEmp equal to 12 and below 12 use the same formula; a QuotaEmp
                            // above 12 matches neither branch and leaves result unchanged, 0 on
                            // the first row.
                            if (quotaEmp == 12)
                            {
                                // From 6 taken upward the full base is paid; a base of 3,000,000
                                // with QuotaTaken 8 gives 3,000,000.
                                if (quotaTaken >= 6)
                                {
                                    result = amountBase;
                                }
                                else
                                {
                                    // Multiplying before dividing keeps a repeating fraction
                                    // such as 5/12 from leaving a decimal residue.
                                    result = quotaTaken * amountBase / 12;
                                }
                            }
                            else if (quotaEmp < 12)
                            {
                                // Same rule as the QuotaEmp 12 case; with a base of 3,000,000 and
                                // QuotaTaken 4 the else branch gives 4 * 3,000,000 / 12 =
                                // 1,000,000.
                                if (quotaTaken >= 6)
                                {
                                    result = amountBase;
                                }
                                else
                                {
                                    result = quotaTaken * amountBase / 12;
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // An error from the procedure, from parsing or from the amount base stops the
                // loop, and result keeps the value from earlier rows.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            return result.ToString();
        }




        /// <summary>
        /// Reads the first Value1 of the CTTP_PRIDANIA_CUTIBESAR_ABSTYPE setting, in the same way
        /// as GetAbsenceTypeCutiTahunan, and returns it or an empty string.
        /// </summary>
        public string GetAbsenceTypeCutiBesar(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            string result = string.Empty;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> absType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                string queryAbsType
                 = " SELECT DISTINCT Value1 FROM dbo.PCMEPGENPARAM WITH (NOLOCK) "
                    + "WHERE Parameter = 'CTTP_PRIDANIA_CUTIBESAR_ABSTYPE' ";

                commandText.Append(queryAbsType);
                absType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                var absTypes = absType.FirstOrDefault();

                // Count is the number of columns in the first row, so any returned row passes.
                if (absTypes.Count() > 0)
                {
                    result = absTypes["Value1"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                // After the rollback call the method returns the empty string it started with,
                // unless Value1 was already read.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            return result;
        }

        /// <summary>
        /// Runs the same amount query as GetAmountBaseCutiTahunan, filtered by the cumulation in
        /// CTTP_PRIDANIA_CUTIBESAR_BASE, and returns "0" when the setting or the wage records are
        /// missing.
        /// </summary>
        public string GetAmountBaseCutiBesar(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> base1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                string query
                 = " SELECT DISTINCT * FROM dbo.PCMEPGENPARAM WITH (NOLOCK) "
                    + " WHERE Parameter = 'CTTP_PRIDANIA_CUTIBESAR_BASE' ";

                commandText.Append(query);
                base1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                var base1s = base1.FirstOrDefault();

                // Without the Cuti Besar base setting the amount query is skipped and "0" is
                // returned.
                if (base1s != null)
                {
                    //- Amount Base Cuti Besar
                    parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                    outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                    commandText = new System.Text.StringBuilder();
                    System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                    // Wage records must span the whole period, and the DECIMAL(18,0) casts round
                    // the total to a whole number.
                    string queryAmount
                        = string.Format((" SELECT DISTINCT CONVERT(DECIMAL(18,0),ROUND(SUM(CONVERT(DECIMAL(18, 0), dbo.SDE(a.Amount, 'SDE_KEY_PLACEHOLDER'))),0)) AS amount "
                                        + " FROM dbo.PHRPA0004 AS a "
                                        + " LEFT JOIN PHRPYCU0305 AS b "
                                        + " ON a.WageType = b.WageType "
                                        + " WHERE  a.EmployeeID = '{0}' "
                                        + " AND a.StartDate <= '{1}' "
                                        + " AND a.EndDate >= '{2}' "
                                        + " AND b.WageTypeCum = '{3}' "), EscapeSql(personalData["EmployeeID"].ToString()),
                                        EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(base1s["Value1"].ToString()));

                    commandText.Append(queryAmount);
                    result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                    var result1s = result1.FirstOrDefault();

                    if (result1s != null)
                    {
                        // Empty amount text keeps result at 0 rather than reaching
                        // Convert.ToDecimal.
                        if (result1s["amount"].ToString() != "")
                        {
                            result = Convert.ToDecimal(result1s["amount"].ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions end here, and the method then returns result as it stood when the
                // exception was thrown.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            return result.ToString();
        }

        /// <summary>
        /// Mirrors GetQuotaTakenCutiTahunan with the CUTIBESAR settings: the same procedure is
        /// called once per employee-type row, with the Cuti Besar absence type as the fifth
        /// argument.
        /// </summary>
        public string GetQuotaTakenCutiBesar(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                // Read once before the loop; the Cuti Besar type here is what keeps this procedure
                // call apart from the annual-leave one.
                string absenceType = this.GetAbsenceTypeCutiBesar(personalData);

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> empType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                string query
                    = "SELECT Value1, Value2 FROM dbo.PCMEPGENPARAM WHERE Parameter = 'CTTP_PRIDANIA_CUTIBESAR_EMPTYPE_BULAN'";

                commandText.Append(query);

                empType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                if (empType.Count() > 0)
                {
                    foreach (var empTypes in empType)
                    {
                        var type = empTypes["Value1"].ToString();
                        var month = empTypes["Value2"].ToString();

                        parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                        outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                        commandText = new System.Text.StringBuilder();
                        System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                        string queryAmount
                            = string.Format(" EXECUTE CBKTTMTOPYQUOTAEMP '{0}', '{1}', '{2}', '{3}', '{4}', '{5}' ", EscapeSql(personalData["EmployeeID"].ToString()),
                                            EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(type), EscapeSql(absenceType), EscapeSql(month));

                        commandText.Append(queryAmount);
                        result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                        var data = result1.FirstOrDefault();

                        if (data != null)
                        {
                            // Overwritten for each row with data, so the last such row decides the
                            // returned value.
                            result = Convert.ToDecimal(data["QuotaTaken"].ToString());
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failing iteration ends the loop, and any QuotaTaken already read is returned.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            return result.ToString();
        }

        /// <summary>
        /// Works like GetTotalCutiTahunan but on three times the amount base: the full payout is
        /// amountBase * 3, and a partial payout is QuotaTaken twelfths of that.
        /// </summary>
        public string GetTotalCutiBesar(System.Collections.Generic.Dictionary<string, object> personalData)
        {

            string summary = string.Empty;
            decimal result = 0;
            SoldeVex.PriveBex.Data.Access.IDatabase tmpDatabase = SoldeVex.PriveBex.Data.Access.DatabaseFactory.Create();

            try
            {
                var dataConfig = System.Configuration.ConfigurationManager.GetSection("SolreraDataAccess") as SoldeVex.PriveBex.Data.Access.DataConfigSection;
                SoldeVex.PriveBex.Data.Access.DbAccess dbAccess
                    = new SoldeVex.PriveBex.Data.Access.DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

                string errMessage = string.Empty;

                string absenceType = this.GetAbsenceTypeCutiBesar(personalData);

                SoldeVex.PriveBex.Data.Access.DbParameter[] parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                SoldeVex.PriveBex.Data.Access.DbParameter[] outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                System.Text.StringBuilder commandText = new System.Text.StringBuilder();
                System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> empType = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();

                string query
                    = "SELECT Value1, Value2 FROM dbo.PCMEPGENPARAM WHERE Parameter = 'CTTP_PRIDANIA_CUTIBESAR_EMPTYPE_BULAN'";

                commandText.Append(query);

                empType = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);

                if (empType.Count() > 0)
                {
                    foreach (var empTypes in empType)
                    {
                        var type = empTypes["Value1"].ToString();
                        var month = empTypes["Value2"].ToString();

                        parameters = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };
                        outputParam = new SoldeVex.PriveBex.Data.Access.DbParameter[] { };

                        commandText = new System.Text.StringBuilder();
                        System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, object>> result1 = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                        string queryAmount
                            = string.Format(" EXECUTE CBKTTMTOPYQUOTAEMP '{0}', '{1}', '{2}', '{3}', '{4}', '{5}' ", EscapeSql(personalData["EmployeeID"].ToString()),
                                            EscapeSql(personalData["Column1"].ToString()), EscapeSql(personalData["Column2"].ToString()), EscapeSql(type), EscapeSql(absenceType), EscapeSql(month));

                        commandText.Append(queryAmount);
                        result1 = dbAccess.ExecuteToDictionary(parameters, ref outputParam, commandText.ToString(), ref errMessage);
                        var data = result1.FirstOrDefault();

                        if (data != null)
                        {
                            decimal quotaEmp = Convert.ToDecimal(data["QuotaEmp"].ToString());
                            decimal quotaTaken = Convert.ToDecimal(data["QuotaTaken"].ToString());
                            // Parsed from the string GetAmountBaseCutiBesar returns and fetched
                            // again for every row with data.
                            decimal amountBase = Convert.ToDecimal(this.GetAmountBaseCutiBesar(personalData));

                            // As in the annual case, a QuotaEmp above 12 leaves result unchanged.
                            if (quotaEmp == 12)
                            {
                                if (quotaTaken >= 6)
                                {
                                    // A base of 3,000,000 with QuotaTaken 6 or more gives
                                    // 9,000,000.
                                    result = amountBase * 3;
                                }
                                else
                                {
                                    // Multiplying before dividing keeps a repeating fraction
                                    // such as 4/12 from leaving a decimal residue.
                                    result = quotaTaken * amountBase * 3 / 12;
                                }
                            }
                            else if (quotaEmp < 12)
                            {
                                if (quotaTaken >= 6)
                                {
                                    result = amountBase * 3;
                                }
                                else
                                {
                                    // With a base of 3,000,000 and QuotaTaken 4: 4 * 3,000,000 * 3
                                    // / 12 = 3,000,000.
                                    result = quotaTaken * amountBase * 3 / 12;
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Parsing, procedure or amount-base errors stop the loop here, keeping the total
                // from earlier rows.
                summary = ex.Message;
                (tmpDatabase as SoldeVex.PriveBex.Data.Access.DatabaseBase).Database.RollBackTransaction();
            }

            // Returns "0" when no setting row produced data, or when every such row had QuotaEmp
            // above 12.
            return result.ToString();
        }

    }
}
