-- The Collections Export database (SQLite). Setups and accounts in collections come from the billing side.
CREATE TABLE Employee (EmployeeID INTEGER PRIMARY KEY, Name TEXT NOT NULL);
INSERT INTO Employee (EmployeeID, Name) VALUES (1, 'Billing Administrator');
CREATE TABLE CollectionsExportSetup (CollectionsExportSetupKey INTEGER PRIMARY KEY, Code TEXT NOT NULL UNIQUE,
    Description TEXT NOT NULL DEFAULT '', ExportFolder TEXT NOT NULL DEFAULT '');
CREATE TABLE CollectionsAccount (AccountNumber TEXT PRIMARY KEY, CustomerName TEXT NOT NULL,
    CollectionsExportSetupKey INTEGER REFERENCES CollectionsExportSetup, CollectionsStatus TEXT NOT NULL,
    StatusDate TEXT NOT NULL, Balance NUMERIC NOT NULL);
CREATE TABLE BatchSchedule (BatchScheduleKey INTEGER PRIMARY KEY, ScheduleStatus INTEGER NOT NULL, TaskStatus INTEGER NOT NULL,
    LastInvocationStatus INTEGER NOT NULL, StartingDate TEXT, ScheduleType INTEGER, WeekOfMonth INTEGER, ServerKey INTEGER,
    TaskName TEXT, TaskType TEXT, Moniker TEXT);
CREATE TABLE CollectionsExportRun (CollectionsExportRunKey INTEGER PRIMARY KEY, CollectionsExportSetupKey INTEGER,
    CollectionsStatus TEXT, FromAmount NUMERIC, ToAmount NUMERIC, StatusDateFrom TEXT, StatusDateTo TEXT, CommitNumber INTEGER,
    InitiatedBy INTEGER REFERENCES Employee, InitiatedDateTime TEXT, ExportStartDate TEXT, ExportEndDate TEXT,
    BatchScheduleKey INTEGER NOT NULL REFERENCES BatchSchedule);
CREATE TABLE CollectionsExportActivity (CollectionsExportActKey INTEGER PRIMARY KEY,
    CollectionsExportRunKey INTEGER NOT NULL REFERENCES CollectionsExportRun, FileName TEXT NOT NULL, NumberOfRecordsExported INTEGER NOT NULL);
CREATE TABLE BatchLog (BatchLogKey INTEGER PRIMARY KEY, BatchScheduleKey INTEGER NOT NULL, LogDateTime TEXT NOT NULL, Message TEXT NOT NULL);
CREATE TABLE SystemException (ExceptionKey INTEGER PRIMARY KEY, ProcessType INTEGER NOT NULL, ProcessKey INTEGER NOT NULL,
    ExceptionDateTime TEXT NOT NULL, Message TEXT NOT NULL);
