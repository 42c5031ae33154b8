-- Sample company data standing in for what Track-IT Pro's administrator program sets up.
-- Load it after TrackITComponent/schema.sql into the sample company database.
-- Dates are around December 2026 (today 2026-12-10), written yyyyMMdd as the code writes them.
--
-- Users (EMPLOYEE.USERID and PASSWORD hold Encryption.Encrypt of the plain text,
-- which adds 1,2,3,4,5,1,2,... to successive characters):
--   id 1  John Smith   userid john   password john1234   web licence T,
--         time and expense workflows 1 and 2 have a manager (Peter), so sends go under review
--   id 2  Mary Jones   userid mary   password mary1234   web licence B,
--         no workflow manager, so sends go straight into TRANS and ACTEXP
--   id 3  Peter Brown  userid peter  password peter1234  licence P (Pro only, no web),
--         the approving manager of workflows 1 and 2
-- DBSETUP holds an unregistered installation, so login answers Software is expire.

-- Company preferences: the labels the screens show.
INSERT INTO PREFS (TRACKBY, NEWPROJECT, SHORTNAME, ASSIGN, PATH, GLOBAL, APPROVE, IMPEXP, TELNUM,
    ITEEMP, ITEEMPS, ITETEA, ITETEAS, ITETAS, ITETASS, ITEPRO, ITEPROS, ITECLI, ITECLIS,
    ITEREC, ITERECS, ITEEXP, ITEEXPS, ITEREG, ITEREGS, ITERAT, ITERATS, ITEVAT, ITEVATCOL1, ITEVATCOL2,
    STAEST, STAQUO, STAACT, STAREJ, STATER, STAFIN, BBYFIX, BBYACT, BBYEST,
    APPSEC, ONLIP, ONLDIR, ONLCOM, ONLPAS, APPEXP)
VALUES ('B', 'T', 'F', 'T', '', 'F', 'T', 'F', '555-0100',
    'Employee', 'Employees', 'Team', 'Teams', 'Task', 'Tasks', 'Project', 'Projects', 'Client', 'Clients',
    'Receipt', 'Receipts', 'Expense', 'Expenses', 'Region', 'Regions', 'Rate', 'Rates', 'Tax', 'Tax 1', 'Tax 2',
    'Estimate', 'Quote', 'Active', 'Rejected', 'Terminated', 'Finished', 'Fixed', 'Actual', 'Estimate',
    'F', '', '', '', '', 'T');

-- Unregistered installation: COL2 and COL5 are no registration key.
-- VerifyRegistration first compares COL2 char [5] (I) with COL5 char [6] (F),
-- they differ, so it returns false before indexing further (UNCONFIRMED would
-- match there and then throw). COL3 is no demo marker, COL4 must not be NULL.
INSERT INTO DBSETUP (COL1, COL2, COL3, COL4, COL5) VALUES ('Sample Company', 'UNREGISTERED', 'NODEMO', 0, 'NOTCONFIRMED');

-- Next ids of the tables with int ids.
INSERT INTO NEXTID (TRANS, ACTEXP, CUSTOM) VALUES (2, 2, 1);

-- Rates: WAGE is what the company pays, CHARGE what the client is billed.
INSERT INTO RATE (ID, NAME, AMOUNT) VALUES (1, 'Standard Wage', 40);
INSERT INTO RATE (ID, NAME, AMOUNT) VALUES (2, 'Standard Charge', 75);
INSERT INTO RATE (ID, NAME, AMOUNT) VALUES (3, 'Senior Wage', 55);
INSERT INTO RATE (ID, NAME, AMOUNT) VALUES (4, 'Senior Charge', 110);

-- Groups: a team (T) and the expense categories (E).
INSERT INTO [GROUP] (ID, NAME, TYPE, HIDE) VALUES (1, 'Travel', 'E', 'F');
INSERT INTO [GROUP] (ID, NAME, TYPE, HIDE) VALUES (2, 'Meals', 'E', 'F');
INSERT INTO [GROUP] (ID, NAME, TYPE, HIDE) VALUES (3, 'Office Supplies', 'E', 'F');
INSERT INTO [GROUP] (ID, NAME, TYPE, HIDE) VALUES (4, 'Old Category', 'E', 'T');
INSERT INTO [GROUP] (ID, NAME, TYPE, HIDE) VALUES (10, 'Development Team', 'T', 'F');

-- Employees.
INSERT INTO EMPLOYEE (ID, [FIRST], [LAST], USERID, PASSWORD, SOFTWARE, [GROUP], WAGE, CHARGE, HOURS, TRAWORKFLOW, EXPWORKFLOW, TIMATT)
VALUES (1, 'John', 'Smith', 'kqkr', 'kqkr6357', 'T', 10, 1, 2, 8, 1, 2, 1);
INSERT INTO EMPLOYEE (ID, [FIRST], [LAST], USERID, PASSWORD, SOFTWARE, [GROUP], WAGE, CHARGE, HOURS, TRAWORKFLOW, EXPWORKFLOW, TIMATT)
VALUES (2, 'Mary', 'Jones', 'ncu}', 'ncu}6357', 'B', 10, 3, 4, 8, 0, 0, 1);
INSERT INTO EMPLOYEE (ID, [FIRST], [LAST], USERID, PASSWORD, SOFTWARE, [GROUP], WAGE, CHARGE, HOURS, TRAWORKFLOW, EXPWORKFLOW, TIMATT)
VALUES (3, 'Peter', 'Brown', 'qgwiw', 'qgwiw2468', 'P', 10, 3, 4, 8, 0, 0, 0);

-- Workflows 1 (time) and 2 (expenses) of John: Peter approves.
INSERT INTO WORKFLOWMANAGER (WORKFLOW, EMPLOYEE, [ORDER]) VALUES (1, 3, 1);
INSERT INTO WORKFLOWMANAGER (WORKFLOW, EMPLOYEE, [ORDER]) VALUES (2, 3, 1);

-- Projects: 99 is the leave project.
INSERT INTO PROJECT (ID, NAME, TARGET) VALUES (1, 'Website Redesign', 200);
INSERT INTO PROJECT (ID, NAME, TARGET) VALUES (2, 'Mobile App', 100);
INSERT INTO PROJECT (ID, NAME, TARGET) VALUES (99, 'Time Off', 0);

-- Tasks, with the default descriptions of time entries.
INSERT INTO TASK (ID, NAME, [DESC], PRORATE) VALUES (1, 'Design', 'Design work', 1);
INSERT INTO TASK (ID, NAME, [DESC], PRORATE) VALUES (2, 'Development', 'Programming', 1);
INSERT INTO TASK (ID, NAME, [DESC], PRORATE) VALUES (3, 'Testing', 'Testing and quality assurance', 1);
INSERT INTO TASK (ID, NAME, [DESC], PRORATE) VALUES (90, 'Vacation', 'Vacation leave', 0);
INSERT INTO TASK (ID, NAME, [DESC], PRORATE) VALUES (91, 'Sick Leave', 'Sick leave', 0);

-- Assignments (HOURS = estimate, ETC = hours done as estimated).
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (1, 1, 1, 1, 40, 10, 1, 75, 40);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (2, 1, 1, 2, 80, 0, 1, 75, 40);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (3, 1, 2, 3, 20, 0, 1, 75, 40);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (4, 1, 99, 90, 0, 0, 0, 0, 40);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (5, 2, 1, 2, 60, 0, 1, 110, 55);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (6, 2, 2, 3, 30, 0, 1, 110, 55);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (7, 2, 99, 90, 0, 0, 0, 0, 55);
INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (8, 3, 1, 1, 10, 0, 1, 110, 55);

-- Overtime kinds (ids 0 and 1 are left free: the web uses 0 for billable
-- and 1 for not billed to the client in TEMPTRANS.OTCOSTID).
INSERT INTO OVERTIME (ID, NAME, PRORATE, HIDE) VALUES (2, 'Time and a Half', 1.5, 'F');
INSERT INTO OVERTIME (ID, NAME, PRORATE, HIDE) VALUES (3, 'Double Time', 2, 'F');

-- Overtime allowed per assignment: TYPE W = company overtime (OTRATEID),
-- TYPE C = client overtime (OTCOSTID).
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (1, 1, 1, 1, 2, 'W');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (2, 1, 1, 1, 3, 'W');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (3, 1, 1, 1, 2, 'C');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (4, 1, 1, 1, 3, 'C');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (5, 1, 1, 2, 2, 'W');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (6, 1, 1, 2, 2, 'C');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (7, 2, 1, 2, 2, 'W');
INSERT INTO ASSIGNOT (ID, EMPLOYEE, PROJECT, TASK, OVERTIME, TYPE) VALUES (8, 2, 1, 2, 2, 'C');

-- Custom field templates for everybody: M = time entries, X = expenses.
INSERT INTO CUSTOMTEMPLATE (ID, EMPLOYEE, LINKTYPE, NAME, VALUE) VALUES (1, 0, 'M', 'Location', 'Office');
INSERT INTO CUSTOMTEMPLATE (ID, EMPLOYEE, LINKTYPE, NAME, VALUE) VALUES (2, 0, 'X', 'Receipt', 'Attached');

-- Employee preferences: time, expense and submission ranges the week of
-- 12/7/2026 (Monday) to 12/13/2026, reports December 2026, fixed dates (INC F),
-- day starts 08:00, login lands on welcome (W), detailed view on.
INSERT INTO EMPPREFS (EMPLOYEE, TDFROM, TDDAYS, TDOFFSET, TDINC, EDFROM, EDDAYS, EDOFFSET, EDINC,
    RDFROM, RDDAYS, RDOFFSET, RDINC, TSDFROM, TSDDAYS, TSDOFFSET, TSDINC, ESDFROM, ESDDAYS, ESDOFFSET, ESDINC,
    DAYSTART, ADVMIN, ADVMAX, DEFVIEW, DETTIM)
VALUES (1, '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '20261201', 30, 9, 'F', '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '0800', 0, 24, 'W', 'T');
INSERT INTO EMPPREFS (EMPLOYEE, TDFROM, TDDAYS, TDOFFSET, TDINC, EDFROM, EDDAYS, EDOFFSET, EDINC,
    RDFROM, RDDAYS, RDOFFSET, RDINC, TSDFROM, TSDDAYS, TSDOFFSET, TSDINC, ESDFROM, ESDDAYS, ESDOFFSET, ESDINC,
    DAYSTART, ADVMIN, ADVMAX, DEFVIEW, DETTIM)
VALUES (2, '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '20261201', 30, 9, 'F', '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '0800', 0, 24, 'W', 'T');
INSERT INTO EMPPREFS (EMPLOYEE, TDFROM, TDDAYS, TDOFFSET, TDINC, EDFROM, EDDAYS, EDOFFSET, EDINC,
    RDFROM, RDDAYS, RDOFFSET, RDINC, TSDFROM, TSDDAYS, TSDOFFSET, TSDINC, ESDFROM, ESDDAYS, ESDOFFSET, ESDINC,
    DAYSTART, ADVMIN, ADVMAX, DEFVIEW, DETTIM)
VALUES (3, '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '20261201', 30, 9, 'F', '20261207', 6, 3, 'F', '20261207', 6, 3, 'F',
    '0800', 0, 24, 'W', 'T');

-- Accrual rule 1: 1 hour of Vacation (task 90) per 8 hours worked, at most 40 hours.
-- TYPE N: every hour worked counts (the OTCOST and OTRATE filters of the
-- other types name columns TEMPTRANS does not have).
INSERT INTO TIMATTACC (TIMATT, TASK, ACCAMOUNT, ACCUNIT, MAXAMOUNT, MAXUNIT, WORAMOUNT, WORUNIT, TYPE)
VALUES (1, 90, 1, 'H', 40, 'H', 8, 'H', 'N');
-- John: 32 hours carried over + 1 accrued by the approved 8 hours = 33 available,
-- so sending 64 hours or more of the range exceeds the 40 maximum.
INSERT INTO EMPLOYEETIMATTACC (EMPLOYEE, TASK, START, ADJUSTMENT) VALUES (1, 90, '20260101', 32);
INSERT INTO EMPLOYEETIMATTACC (EMPLOYEE, TASK, START, ADJUSTMENT) VALUES (2, 90, '20260101', 10);

-- One approved time entry of John on Monday 12/7/2026: Website Redesign, Design,
-- 09:00 to 17:00, 8 hours, billable, no overtime (OTCOSTID 0, OTRATEID -1).
INSERT INTO TRANS (ID, PROJECT, TASK, EMPLOYEE, [GROUP], [DATE], START, STOP, TOTAL, [DESC],
    BILLABLE, BILLED, APPROVED, EMPRATE, EMPCOST, PRORATE, OTCOST, OTRATE,
    RATEID, COSTID, OTCOSTID, OTRATEID, ERROR, WASLINKED, OUTSIDE)
VALUES (1, 1, 1, 1, 10, '20261207', '0900', '1700', 8, 'Design work',
    'T', 'F', 'T', 75, 40, 1, 0, 0,
    2, 1, 0, -1, 'F', 'F', '');

-- One approved expense of John on 12/7/2026: Website Redesign, Travel, 120.50.
INSERT INTO ACTEXP (ID, PROJECT, EMPLOYEE, [GROUP], [DATE], PURORD, INVNUM, AMOUNT, MARKUP, FIXED, TAX1, TAX2, [DESC],
    REQREI, BILLABLE, BILLED, APPROVED, ARCHIVE, OUTSIDE)
VALUES (1, 1, 1, 1, '20261207', 'PO-1001', 'INV-2001', 120.5, 1, 0, 0, 0, 'Taxi to the client site',
    'T', 'T', 'F', 'T', 'F', '');
