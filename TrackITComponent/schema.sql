-- Track-IT database schema (SQL Server), as the component and the web site use it.
-- Plain DDL only: no constraints, defaults or indexes beyond the primary keys.
-- Every column may be NULL except the keys.
-- Column order matters where the code inserts without a column list
-- (INSERT INTO X VALUES (...)): TEMPTRANS, TEMPACTEXP, TRANS, ACTEXP, SHEET,
-- CUSTOM and TEMPCUSTOM follow those statements exactly.
-- Type rule: C# int -> int, double -> float, string -> varchar/char,
-- DateTime -> datetime, Guid -> uniqueidentifier.
-- Start and stop times are strings HHmm (e.g. 0930), flags are T or F.

-- Time entries not yet approved (Trans.GetSQLForTempTransInsert).
-- OTCOSTID is the client overtime (ASSIGNOT TYPE C, 0 = billable,
-- 1 = not billed to the client), OTRATEID the company overtime
-- (ASSIGNOT TYPE W, -1 = no overtime).
CREATE TABLE TEMPTRANS (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    SHEET uniqueidentifier NULL,
    PROJECT int NULL,
    TASK int NULL,
    EMPLOYEE int NULL,
    [DATE] datetime NULL,
    START varchar(4) NULL,
    STOP varchar(4) NULL,
    TOTAL float NULL,
    OTCOSTID int NULL,
    OTRATEID int NULL,
    [DESC] varchar(255) NULL
);

-- Expenses not yet approved (Expenses.GetSQLForTempExpenseInsert).
-- [GROUP] is the expense category ([GROUP] with TYPE E).
CREATE TABLE TEMPACTEXP (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    SHEET uniqueidentifier NULL,
    PROJECT int NULL,
    EMPLOYEE int NULL,
    [GROUP] int NULL,
    [DATE] datetime NULL,
    PURORD varchar(50) NULL,
    INVNUM varchar(50) NULL,
    AMOUNT float NULL,
    MARKUP float NULL,
    FIXED float NULL,
    TAX1 float NULL,
    TAX2 float NULL,
    [DESC] varchar(255) NULL,
    REQREI char(1) NULL,
    BILLABLE char(1) NULL
);

-- Approval sheets (Submit.GetSQLForSheetInsert): STATUS N, U (under review) or R.
CREATE TABLE SHEET (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    EMPLOYEE int NULL,
    MANAGER int NULL,
    STATUS char(1) NULL,
    TITLE varchar(100) NULL,
    [DESC] varchar(255) NULL
);

-- Approved time entries (Submit.GetSQLForTransInsert), int ids from NEXTID.
-- OTCOST and OTRATE hold the overtime prorating factors, OTCOSTID and
-- OTRATEID the overtime ids.
CREATE TABLE TRANS (
    ID int NOT NULL PRIMARY KEY,
    PROJECT int NULL,
    TASK int NULL,
    EMPLOYEE int NULL,
    [GROUP] int NULL,
    [DATE] datetime NULL,
    START varchar(4) NULL,
    STOP varchar(4) NULL,
    TOTAL float NULL,
    [DESC] varchar(255) NULL,
    BILLABLE char(1) NULL,
    BILLED char(1) NULL,
    APPROVED char(1) NULL,
    EMPRATE float NULL,
    EMPCOST float NULL,
    PRORATE float NULL,
    OTCOST float NULL,
    OTRATE float NULL,
    RATEID int NULL,
    COSTID int NULL,
    OTCOSTID int NULL,
    OTRATEID int NULL,
    ERROR char(1) NULL,
    WASLINKED char(1) NULL,
    OUTSIDE varchar(255) NULL
);

-- Approved expenses (Submit.GetSQLForExpenseInsert), int ids from NEXTID.
CREATE TABLE ACTEXP (
    ID int NOT NULL PRIMARY KEY,
    PROJECT int NULL,
    EMPLOYEE int NULL,
    [GROUP] int NULL,
    [DATE] datetime NULL,
    PURORD varchar(50) NULL,
    INVNUM varchar(50) NULL,
    AMOUNT float NULL,
    MARKUP float NULL,
    FIXED float NULL,
    TAX1 float NULL,
    TAX2 float NULL,
    [DESC] varchar(255) NULL,
    REQREI char(1) NULL,
    BILLABLE char(1) NULL,
    BILLED char(1) NULL,
    APPROVED char(1) NULL,
    ARCHIVE char(1) NULL,
    OUTSIDE varchar(255) NULL
);

-- Custom fields of approved entries (INSERT INTO CUSTOM VALUES (id, entry id, linktype, name, value)).
-- LINKTYPE M = time, X = expense, E = employee, C = client.
CREATE TABLE CUSTOM (
    ID int NOT NULL PRIMARY KEY,
    LINKID int NULL,
    LINKTYPE char(1) NULL,
    NAME varchar(50) NULL,
    VALUE varchar(255) NULL
);

-- Custom fields of pending entries (INSERT INTO TEMPCUSTOM VALUES (entry guid, name, value)).
-- Several rows share one ID, so no key.
CREATE TABLE TEMPCUSTOM (
    ID uniqueidentifier NULL,
    NAME varchar(50) NULL,
    VALUE varchar(255) NULL
);

-- Custom field templates: EMPLOYEE 0 = for everybody.
CREATE TABLE CUSTOMTEMPLATE (
    ID int NOT NULL PRIMARY KEY,
    EMPLOYEE int NULL,
    LINKTYPE char(1) NULL,
    NAME varchar(50) NULL,
    VALUE varchar(255) NULL
);

-- One row: the next id of each table with int ids (TWDatabase.GetNextID).
CREATE TABLE NEXTID (
    TRANS int NULL,
    ACTEXP int NULL,
    CUSTOM int NULL
);

-- Web sessions (WebSession).
CREATE TABLE SESSION (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    EMPLOYEE int NULL,
    LASACC datetime NULL
);

-- USERID and PASSWORD are stored as Encryption.Encrypt(plain text).
-- SOFTWARE: licence, T or B = web edition, P = Pro only, N = none.
-- [GROUP] = team, WAGE and CHARGE = RATE ids (cost and billing rate),
-- HOURS = hours per day, TRAWORKFLOW and EXPWORKFLOW = workflow ids
-- (WORKFLOWMANAGER.WORKFLOW), TIMATT = time accrual rule (TIMATTACC.TIMATT).
CREATE TABLE EMPLOYEE (
    ID int NOT NULL PRIMARY KEY,
    [FIRST] varchar(50) NULL,
    [LAST] varchar(50) NULL,
    USERID varchar(50) NULL,
    PASSWORD varchar(50) NULL,
    SOFTWARE char(1) NULL,
    [GROUP] int NULL,
    WAGE int NULL,
    CHARGE int NULL,
    HOURS float NULL,
    TRAWORKFLOW int NULL,
    EXPWORKFLOW int NULL,
    TIMATT int NULL
);

CREATE TABLE RATE (
    ID int NOT NULL PRIMARY KEY,
    NAME varchar(50) NULL,
    AMOUNT float NULL
);

-- Project 99 is the leave project (CONSTANT.LEAVE_PROJECT).
CREATE TABLE PROJECT (
    ID int NOT NULL PRIMARY KEY,
    NAME varchar(50) NULL,
    TARGET int NULL
);

-- [DESC] is the default description of a time entry.
CREATE TABLE TASK (
    ID int NOT NULL PRIMARY KEY,
    NAME varchar(50) NULL,
    [DESC] varchar(255) NULL,
    PRORATE float NULL
);

-- Assignments: HOURS = estimate, ETC = hours done as entered on estimate.aspx
-- (HOURS * percent complete / 100), PRORATE, EMPRATE and EMPCOST override
-- the task and employee rates.
CREATE TABLE ASSIGN (
    ID int NOT NULL PRIMARY KEY,
    EMPLOYEE int NULL,
    PROJECT int NULL,
    TASK int NULL,
    HOURS float NULL,
    ETC float NULL,
    PRORATE float NULL,
    EMPRATE float NULL,
    EMPCOST float NULL
);

-- Overtime allowed on an assignment: TYPE W = company (wage) overtime,
-- TYPE C = client overtime (CONSTANT.OVERTIME_RATE and OVERTIME_COST).
CREATE TABLE ASSIGNOT (
    ID int NOT NULL PRIMARY KEY,
    EMPLOYEE int NULL,
    PROJECT int NULL,
    TASK int NULL,
    OVERTIME int NULL,
    TYPE char(1) NULL
);

CREATE TABLE OVERTIME (
    ID int NOT NULL PRIMARY KEY,
    NAME varchar(50) NULL,
    PRORATE float NULL,
    HIDE char(1) NULL
);

-- Groups: TYPE A = task group, E = expense category, P = project group, T = team.
CREATE TABLE [GROUP] (
    ID int NOT NULL PRIMARY KEY,
    NAME varchar(50) NULL,
    TYPE char(1) NULL,
    HIDE char(1) NULL
);

-- Approving managers of a workflow, first is lowest ORDER.
CREATE TABLE WORKFLOWMANAGER (
    WORKFLOW int NULL,
    EMPLOYEE int NULL,
    [ORDER] int NULL
);

-- Company preferences: one row, the labels the screens show.
CREATE TABLE PREFS (
    TRACKBY char(1) NULL,
    NEWPROJECT char(1) NULL,
    SHORTNAME char(1) NULL,
    ASSIGN char(1) NULL,
    PATH varchar(255) NULL,
    GLOBAL char(1) NULL,
    APPROVE char(1) NULL,
    IMPEXP char(1) NULL,
    TELNUM varchar(50) NULL,
    ITEEMP varchar(50) NULL,
    ITEEMPS varchar(50) NULL,
    ITETEA varchar(50) NULL,
    ITETEAS varchar(50) NULL,
    ITETAS varchar(50) NULL,
    ITETASS varchar(50) NULL,
    ITEPRO varchar(50) NULL,
    ITEPROS varchar(50) NULL,
    ITECLI varchar(50) NULL,
    ITECLIS varchar(50) NULL,
    ITEREC varchar(50) NULL,
    ITERECS varchar(50) NULL,
    ITEEXP varchar(50) NULL,
    ITEEXPS varchar(50) NULL,
    ITEREG varchar(50) NULL,
    ITEREGS varchar(50) NULL,
    ITERAT varchar(50) NULL,
    ITERATS varchar(50) NULL,
    ITEVAT varchar(50) NULL,
    ITEVATCOL1 varchar(50) NULL,
    ITEVATCOL2 varchar(50) NULL,
    STAEST varchar(50) NULL,
    STAQUO varchar(50) NULL,
    STAACT varchar(50) NULL,
    STAREJ varchar(50) NULL,
    STATER varchar(50) NULL,
    STAFIN varchar(50) NULL,
    BBYFIX varchar(50) NULL,
    BBYACT varchar(50) NULL,
    BBYEST varchar(50) NULL,
    APPSEC char(1) NULL,
    ONLIP varchar(50) NULL,
    ONLDIR varchar(255) NULL,
    ONLCOM varchar(50) NULL,
    ONLPAS varchar(50) NULL,
    APPEXP char(1) NULL
);

-- Employee preferences (Preference.GetEmpPref): date ranges of the time list (TD),
-- expense list (ED), reports (RD), time and expense submission (TSD, ESD):
-- FROM date, DAYS long, INC T = move with today (FROM = today - OFFSET).
-- DAYSTART HHmm, DEFVIEW T, M, B, X, E or W (welcome), DETTIM T = detailed view.
CREATE TABLE EMPPREFS (
    EMPLOYEE int NOT NULL PRIMARY KEY,
    TDFROM datetime NULL,
    TDDAYS int NULL,
    TDOFFSET int NULL,
    TDINC char(1) NULL,
    EDFROM datetime NULL,
    EDDAYS int NULL,
    EDOFFSET int NULL,
    EDINC char(1) NULL,
    RDFROM datetime NULL,
    RDDAYS int NULL,
    RDOFFSET int NULL,
    RDINC char(1) NULL,
    TSDFROM datetime NULL,
    TSDDAYS int NULL,
    TSDOFFSET int NULL,
    TSDINC char(1) NULL,
    ESDFROM datetime NULL,
    ESDDAYS int NULL,
    ESDOFFSET int NULL,
    ESDINC char(1) NULL,
    DAYSTART varchar(4) NULL,
    ADVMIN float NULL,
    ADVMAX float NULL,
    DEFVIEW char(1) NULL,
    DETTIM char(1) NULL
);

-- Installation and registration data (CRegisterApp): COL2 registration key,
-- COL5 confirmation key, COL3 and COL4 the demo marker and start.
CREATE TABLE DBSETUP (
    COL1 varchar(50) NULL,
    COL2 varchar(100) NULL,
    COL3 varchar(50) NULL,
    COL4 float NULL,
    COL5 varchar(100) NULL
);

-- Time accrual rules (Submit.GetAccrualAmounts): rule TIMATT accrues ACCAMOUNT
-- (ACCUNIT H, D or %) of leave TASK per WORAMOUNT worked (WORUNIT H, D, M or Y),
-- up to MAXAMOUNT (MAXUNIT H or D). TYPE: R, O, B, F, G or N (which hours count).
CREATE TABLE TIMATTACC (
    TIMATT int NULL,
    TASK int NULL,
    ACCAMOUNT float NULL,
    ACCUNIT char(1) NULL,
    MAXAMOUNT float NULL,
    MAXUNIT char(1) NULL,
    WORAMOUNT float NULL,
    WORUNIT char(1) NULL,
    TYPE char(1) NULL
);

-- Accrual of an employee for a leave task, counted from START, plus ADJUSTMENT hours.
CREATE TABLE EMPLOYEETIMATTACC (
    EMPLOYEE int NULL,
    TASK int NULL,
    START datetime NULL,
    ADJUSTMENT float NULL
);
