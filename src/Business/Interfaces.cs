// Business interfaces of the Collections Export screens, and the batch processing types
// (schedules, their statuses, the batch and exception logs) that the export runs under.
using System;
using System.Collections;
using System.Data;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Plain holder for the employee that ICollectionsExportRun.InitiatedBy hands back.
    /// </summary>
    public class Employee
    {
        public int EmployeeID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// CollectionsExportSetupLookupApplet narrows its search on the Code column of
    /// CollectionsExportSetup, so Code is what a user types to find a setup.
    /// </summary>
    public interface ICollectionsExportSetup
    {
        int CollectionsExportSetupKey { get; set; }
        string Code { get; set; }
    }

    public interface ICollectionsExportSetupCollection : IEnumerable
    {
        Result Load();
    }

    /// <summary>
    /// The export run's members. A run is tied to a setup and to a BatchSchedule, whose task status
    /// and log tell how far the run has got.
    /// </summary>
    public interface ICollectionsExportRun
    {
        int CollectionsExportRunKey { get; set; }
        ICollectionsExportSetup CollectionsExportSetup { get; }
        BatchSchedule Schedule { get; }
        DateTime ExportStartDate { get; set; }
        /// <summary>
        /// ExportEndDate has no setter here, unlike ExportStartDate, so callers can only read it.
        /// </summary>
        DateTime ExportEndDate { get; }
        DateTime InitiatedDateTime { get; set; }
        Employee InitiatedBy { get; }
        bool IsLoaded { get; }
        Result LoadByKey();
        Result Clear();
        /// <summary>
        /// Both arguments are passed by ref, so an implementation can replace the caller's message
        /// id and flag. The caller must pass initialised variables.
        /// </summary>
        Result HaltThisRun(ref string p_sMessageID, ref bool p_bHaltJobs);
        /// <summary>
        /// The Hashtable is passed by ref, so the implementation may fill the caller's table or
        /// swap in a new one.
        /// </summary>
        Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_objConfig);
        Result ScheduleCollectionsExportRun(int p_iCommitNumber);
        /// <summary>
        /// The shown IBatchProcessingLogCollection, BatchProcessingLogCollection, only counts the
        /// rows of a DataTable, such as the one a ProcessLog.GetSystemExceptions pager gives.
        /// </summary>
        IBatchProcessingLogCollection LoadSystemExceptions();
        /// <summary>
        /// BatchLog.Read gives a DataTable of LogDateTime and Message per schedule key, in
        /// BatchLogKey order.
        /// </summary>
        DataTable LoadBatchManagerLog();
    }
}

namespace Welririx.Billing.BillingCommon
{
    /// <summary>
    /// This value is what ProcessLog.WriteException records and GetSystemExceptions filters on. The
    /// explicit 1 keeps the number fixed if members are added.
    /// </summary>
    public enum UserExceptionProcessType { CollectionsExport = 1 }

    public interface ICollectionsExportActivity
    {
        int CollectionsExportActKey { get; }
        string FileName { get; }
        int NumberOfRecordsExported { get; }
    }

    /// <summary>
    /// The activities (export files) of one run; CollectionsExportRun holds the run's key.
    /// </summary>
    public interface ICollectionsExportActivityCollection : IEnumerable
    {
        int CollectionsExportRun { get; set; }
        Result Load();
        Result Clear();
    }
}

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// FromRow casts stored integers back to these enums, so member order is the stored value. None
    /// is 0, which is the value ChangeStatus requires in LastInvocationStatus before it changes
    /// anything.
    /// </summary>
    public enum BatchTaskLastInvocationStatus
    {
        None, Completed, Cancelled, CompletedWithErrors, CompletedWithNoDataToRun, CompletedWithWarnings,
        TimedOut, UnhandledException, HaltedBeforeRun, NoDataForRun
    }

    /// <summary>
    /// These are stored and compared as integers: Unknown 0, Dormant 1, Waiting 2, Running 3,
    /// HaltRequested 4, Halted 5, Deactivated 6. ChangeStatus writes these numbers into its IN
    /// list, so reordering members changes what old rows mean.
    /// </summary>
    public enum BatchTaskStatus { Unknown, Dormant, Waiting, Running, HaltRequested, Halted, Deactivated }

    public enum BatchScheduleStatus { Inactive, Active }

    public enum TimeScheduleType { Once, SpecifiedFrequency }

    public enum WeekOfMonth { Unspecified, First, Second, Third, Fourth, Last }

    /// <summary>
    /// Its three values are columns of the BatchSchedule row, read by FromRow and written by
    /// Insert.
    /// </summary>
    public class TimeSchedule
    {
        public DateTime StartingDate { get; set; }
        public TimeScheduleType ScheduleType { get; set; }
        public WeekOfMonth WeekOfMonth { get; set; }
    }

    public class BatchServer
    {
        public int ServerKey { get; set; }
    }

    public class BatchTask
    {
        public string TaskName { get; set; }
        public string TaskType { get; set; }
        public string Moniker { get; set; }
    }

    /// <summary>
    /// When and on which server a batch task runs, and how far it has got.
    /// </summary>
    public class BatchSchedule
    {
        public int BatchScheduleKey { get; set; }
        public BatchScheduleStatus ScheduleStatus { get; set; }
        public BatchTaskStatus TaskStatus { get; set; }
        public BatchTaskLastInvocationStatus LastInvocationStatus { get; set; }
        public TimeSchedule TimeSchedule { get; private set; }
        public BatchServer Server { get; private set; }
        public BatchTask Task { get; private set; }

        /// <summary>
        /// Creates the three parts up front, because their setters are private. FromRow and Insert
        /// reach through them without null checks.
        /// </summary>
        public BatchSchedule()
        {
            TimeSchedule = new TimeSchedule();
            Server = new BatchServer();
            Task = new BatchTask();
        }

        /// <summary>
        /// The row must carry every column named below, because the DataRow indexer throws on an
        /// unknown column name. An enum cast does not check its number, so a stored value outside
        /// an enum's range becomes an undefined member rather than an error.
        /// </summary>
        internal static BatchSchedule FromRow(DataRow p_objRow)
        {
            BatchSchedule l_objSchedule = new BatchSchedule();
            l_objSchedule.BatchScheduleKey = Converter.CastToInt(p_objRow["BatchScheduleKey"]);
            l_objSchedule.ScheduleStatus = (BatchScheduleStatus)Converter.CastToInt(p_objRow["ScheduleStatus"]);
            l_objSchedule.TaskStatus = (BatchTaskStatus)Converter.CastToInt(p_objRow["TaskStatus"]);
            l_objSchedule.LastInvocationStatus = (BatchTaskLastInvocationStatus)Converter.CastToInt(p_objRow["LastInvocationStatus"]);
            l_objSchedule.TimeSchedule.StartingDate = Db.ToDateTime(p_objRow["StartingDate"]);
            l_objSchedule.TimeSchedule.ScheduleType = (TimeScheduleType)Converter.CastToInt(p_objRow["ScheduleType"]);
            l_objSchedule.TimeSchedule.WeekOfMonth = (WeekOfMonth)Converter.CastToInt(p_objRow["WeekOfMonth"]);
            l_objSchedule.Server.ServerKey = Converter.CastToInt(p_objRow["ServerKey"]);
            l_objSchedule.Task.TaskName = Converter.CastToString(p_objRow["TaskName"]);
            l_objSchedule.Task.TaskType = Converter.CastToString(p_objRow["TaskType"]);
            l_objSchedule.Task.Moniker = Converter.CastToString(p_objRow["Moniker"]);
            return l_objSchedule;
        }

        /// <summary>
        /// Gives null when no row has the key; with more than one row, only the first is used.
        /// </summary>
        public static BatchSchedule Load(int p_iKey)
        {
            DataTable l_objRows = Db.Query("SELECT * FROM BatchSchedule WHERE BatchScheduleKey = @p0", p_iKey);
            return l_objRows.Rows.Count == 0 ? null : FromRow(l_objRows.Rows[0]);
        }

        internal void Insert(Mono.Data.Sqlite.SqliteConnection p_objConnection)
        {
            BatchScheduleKey = Db.Insert(p_objConnection, "INSERT INTO BatchSchedule (ScheduleStatus, TaskStatus, LastInvocationStatus, StartingDate, " +
                "ScheduleType, WeekOfMonth, ServerKey, TaskName, TaskType, Moniker) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                ScheduleStatus, TaskStatus, LastInvocationStatus, TimeSchedule.StartingDate, TimeSchedule.ScheduleType,
                TimeSchedule.WeekOfMonth, Server.ServerKey, Task.TaskName, Task.TaskType, Task.Moniker);
        }

        /// <summary>
        /// Moves the stored schedule from one of the given task statuses to another; false when it was in none of them
        /// or has already run (a run that has ended keeps its statuses).
        /// </summary>
        public static bool ChangeStatus(int p_iKey, BatchTaskStatus p_eTo, BatchTaskLastInvocationStatus p_eLastInvocation, params BatchTaskStatus[] p_aeFrom)
        {
            // Example: ChangeStatus(k, Halted, HaltedBeforeRun, Waiting, HaltRequested) builds
            // "TaskStatus IN (2, 4)". It returns true only when exactly one row was updated.
            // Passing None as p_eLastInvocation keeps the row open to later changes. Any other
            // value closes it, and later calls then return false.
            return Db.Execute("UPDATE BatchSchedule SET TaskStatus = @p0, LastInvocationStatus = @p1 WHERE BatchScheduleKey = @p2 " +
                "AND LastInvocationStatus = 0 AND TaskStatus IN (" + string.Join(", ", Array.ConvertAll(p_aeFrom, s => ((int)s).ToString())) + ")",
                p_eTo, p_eLastInvocation, p_iKey) == 1;
        }
    }

    /// <summary>
    /// A task that the batch manager runs for a schedule (named by the schedule's moniker).
    /// </summary>
    public interface IWelririxBatchTask
    {
        /// <summary>
        /// The task gets the whole schedule (key, times, server, moniker) and returns how its
        /// invocation ended.
        /// </summary>
        BatchTaskLastInvocationStatus Run(BatchSchedule p_objSchedule);
    }

    public interface IBatchProcessingLogCollection
    {
        int Count { get; }
    }

    public class BatchProcessingLogCollection : IBatchProcessingLogCollection
    {
        /// <summary>
        /// Holds the caller's table rather than a copy, so Count reflects rows added to it later.
        /// </summary>
        private readonly DataTable m_objEntries;
        public BatchProcessingLogCollection(DataTable p_objEntries) { m_objEntries = p_objEntries; }
        public int Count { get { return m_objEntries.Rows.Count; } }
    }

    /// <summary>
    /// The exceptions that processes record against the item they were processing.
    /// </summary>
    public static class ProcessLog
    {
        /// <summary>
        /// The two Equals operatives narrow SystemException to one process type and key. The ORDER
        /// BY goes to the pager separately from the SELECT, so the rows come in ExceptionKey order.
        /// </summary>
        public static DataTablePager GetSystemExceptions(int p_iProcessKey, UserExceptionProcessType p_eProcessType)
        {
            DBOperativeCollection l_objOps = new DBOperativeCollection();
            l_objOps.Add(new IDOperativeByCommonID("Billing", "SystemException.ProcessType", ComparisonOperator.Equals, p_eProcessType));
            l_objOps.Add(new IDOperativeByCommonID("Billing", "SystemException.ProcessKey", ComparisonOperator.Equals, p_iProcessKey));
            return new DataTablePager("SELECT ExceptionDateTime, Message FROM SystemException", l_objOps, " ORDER BY ExceptionKey");
        }

        /// <summary>
        /// Rows written here are the ones GetSystemExceptions reads back for the same process type
        /// and key. The time is local server time.
        /// </summary>
        public static void WriteException(UserExceptionProcessType p_eProcessType, int p_iProcessKey, string p_sMessage)
        {
            Db.Execute("INSERT INTO SystemException (ProcessType, ProcessKey, ExceptionDateTime, Message) VALUES (@p0, @p1, @p2, @p3)",
                       p_eProcessType, p_iProcessKey, DateTime.Now, p_sMessage);
        }
    }
}

namespace Welririx.Logging
{
    /// <summary>
    /// Writes the lines of a schedule's batch log.
    /// </summary>
    public static class BatchLog
    {
        /// <summary>
        /// Stamps the line with local server time under the schedule's key; BatchLog.Read returns
        /// these lines.
        /// </summary>
        public static void Write(int p_iBatchScheduleKey, string p_sMessage)
        {
            Db.Execute("INSERT INTO BatchLog (BatchScheduleKey, LogDateTime, Message) VALUES (@p0, @p1, @p2)",
                       p_iBatchScheduleKey, DateTime.Now, p_sMessage);
        }

        /// <summary>
        /// Orders by BatchLogKey, not by LogDateTime.
        /// </summary>
        public static DataTable Read(int p_iBatchScheduleKey)
        {
            return Db.Query("SELECT LogDateTime, Message FROM BatchLog WHERE BatchScheduleKey = @p0 ORDER BY BatchLogKey", p_iBatchScheduleKey);
        }
    }
}
