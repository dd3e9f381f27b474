-- The employee's leave quota for an employee type, absence type and month setting, from the
-- quota rows whose validity covers the whole period.
CREATE PROCEDURE dbo.CBKTTMTOPYQUOTAEMP
    @EmployeeID VARCHAR(20),
    @PeriodStart DATE,
    @PeriodEnd DATE,
    @EmployeeType VARCHAR(20),
    @AbsenceType VARCHAR(20),
    @Month VARCHAR(20)
AS
    SELECT QuotaEmp, QuotaTaken
    FROM dbo.CBKTTMTOPYQUOTA
    WHERE EmployeeID = @EmployeeID
    AND EmployeeType = @EmployeeType
    AND AbsenceType = @AbsenceType
    AND Month = @Month
    AND StartDate <= @PeriodStart
    AND EndDate >= @PeriodEnd
