-- The tables that TMToPY reads, with the columns that it reads. Dates are written yyyy-MM-dd.

-- Settings: Parameter names the setting, Value1 and Value2 hold its values.
CREATE TABLE dbo.PCMEPGENPARAM (
    Parameter VARCHAR(100) NOT NULL,
    Value1 VARCHAR(100) NULL,
    Value2 VARCHAR(100) NULL
);

-- Day types; those flagged WORK are work days.
CREATE TABLE dbo.PHRTMDAYTYP (
    DayType VARCHAR(20) NOT NULL,
    Flag VARCHAR(20) NULL
);

-- The employee calendar import.
CREATE TABLE dbo.PHRPA0125 (
    EmployeeID VARCHAR(20) NOT NULL,
    StartDate DATE NOT NULL,
    EndDate DATE NOT NULL,
    DayType VARCHAR(20) NOT NULL
);

-- The work schedule calendar.
CREATE TABLE dbo.PHRTMWSCAL (
    Country VARCHAR(4) NOT NULL,
    WorkScheduleType VARCHAR(20) NOT NULL,
    DateSpecified DATE NOT NULL,
    DayType VARCHAR(20) NOT NULL
);

-- The employee's wage amounts, held encrypted and read through dbo.SDE.
CREATE TABLE dbo.PHRPA0004 (
    EmployeeID VARCHAR(20) NOT NULL,
    WageType VARCHAR(20) NOT NULL,
    StartDate DATE NOT NULL,
    EndDate DATE NOT NULL,
    Amount VARCHAR(256) NULL
);

-- The wage types of each wage type cumulation.
CREATE TABLE dbo.PHRPYCU0305 (
    WageType VARCHAR(20) NOT NULL,
    WageTypeCum VARCHAR(20) NOT NULL
);

-- Leave quotas, read by the procedure CBKTTMTOPYQUOTAEMP.
CREATE TABLE dbo.CBKTTMTOPYQUOTA (
    EmployeeID VARCHAR(20) NOT NULL,
    EmployeeType VARCHAR(20) NOT NULL,
    AbsenceType VARCHAR(20) NOT NULL,
    Month VARCHAR(20) NOT NULL,
    StartDate DATE NOT NULL,
    EndDate DATE NOT NULL,
    QuotaEmp DECIMAL(5, 2) NOT NULL,
    QuotaTaken DECIMAL(5, 2) NOT NULL
);
