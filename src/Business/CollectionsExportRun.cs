// The collections export run: the business component that stores a run, its criteria and
// its batch schedule, and the batch task (moniker Welririx.Billing.CollectionsExportRun)
// that exports the accounts in collections that match the criteria.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mono.Data.Sqlite;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Logging;

namespace Welririx.Billing
{
    /// <summary>
    /// Holds one run's criteria and batch schedule for the screens; as a batch task, Run receives
    /// only a schedule and finds its own run row by the schedule key, so no property needs to be
    /// set beforehand.
    /// </summary>
    public class CollectionsExportRun : ICollectionsExportRun, IWelririxBatchTask
    {
        #region Constants
        /// <summary>
        /// HaltThisRun hands back one of these message ids when it halts nothing: the first when
        /// the schedule's last invocation has a status, the second when it has none.
        /// </summary>
        private const string _FINISHED_MessageID = "RUNALREADYFINISHED";
        private const string _HALTREQUESTED_MessageID = "HALTALREADYREQUESTED";
        /// <summary>
        /// The header's columns are in the same order as the SELECT in Run, because each CSV line
        /// is written from the row's ItemArray in column order; changing one means changing the
        /// other.
        /// </summary>
        private const string _FILEHeader = "AccountNumber,CustomerName,CollectionsStatus,StatusDate,Balance";
        #endregion Constants

        #region Properties
        public int CollectionsExportRunKey { get; set; }
        public ICollectionsExportSetup CollectionsExportSetup { get; private set; }
        public string CollectionsStatus { get; set; }
        public decimal FromAmount { get; set; }
        public decimal ToAmount { get; set; }
        public DateTime StatusDateFrom { get; set; }
        public DateTime StatusDateTo { get; set; }
        /// <summary>
        /// Number of accounts between checkpoints in Export; zero or a negative value acts as 1
        /// because of the Math.Max there.
        /// </summary>
        public int CommitNumber { get; set; }
        public BatchSchedule Schedule { get; private set; }
        public DateTime ExportStartDate { get; set; }
        public DateTime ExportEndDate { get; private set; }
        public DateTime InitiatedDateTime { get; set; }
        public Employee InitiatedBy { get; private set; }
        public bool IsLoaded { get; private set; }
        #endregion Properties

        /// <summary>
        /// Calling Clear here gives every property its NullDefault, so the reference properties are
        /// never null on a new instance.
        /// </summary>
        public CollectionsExportRun() { Clear(); }

        #region Component
        public Result Clear()
        {
            CollectionsExportRunKey = NullDefault.IntDefault;
            CollectionsExportSetup = new CollectionsExportSetup();
            CollectionsStatus = NullDefault.StringDefault;
            // An amount of 0 means "not set", so Criteria drops it; a bound of exactly 0 cannot be
            // expressed.
            FromAmount = ToAmount = NullDefault.DecimalDefault;
            // DateTime.MinValue is stored as NULL by Db.ToDbValue and read back as MinValue by
            // Db.ToDateTime, so a cleared date round-trips as not set.
            StatusDateFrom = StatusDateTo = ExportStartDate = ExportEndDate = InitiatedDateTime = NullDefault.DateTimeDefault;
            Schedule = new BatchSchedule();
            InitiatedBy = new Employee { Name = NullDefault.StringDefault };
            IsLoaded = false;
            return Result.Success;
        }

        public Result LoadByKey()
        {
            // The inner join means a run whose BatchSchedule row is missing is reported as not
            // found; the left join keeps runs whose employee row is missing.
            DataTable l_objRows = Db.Query("SELECT r.*, s.*, e.Name FROM CollectionsExportRun r JOIN BatchSchedule s ON s.BatchScheduleKey = r.BatchScheduleKey " +
                                           "LEFT JOIN Employee e ON e.EmployeeID = r.InitiatedBy WHERE r.CollectionsExportRunKey = @p0", CollectionsExportRunKey);
            if (l_objRows.Rows.Count == 0)
            {
                // When nothing is found, only IsLoaded changes; every other property keeps its
                // previous value.
                IsLoaded = false;
                return new Result(this, 1, ResultSeverity.Error, "There is no collections export run " + CollectionsExportRunKey + ".");
            }
            DataRow l_objRow = l_objRows.Rows[0];
            // Passing an empty code makes Find look the setup up by key; a missing setup comes
            // back empty with key 0.
            CollectionsExportSetup = Billing.CollectionsExportSetup.Find(Converter.CastToInt(l_objRow["CollectionsExportSetupKey"]), NullDefault.StringDefault);
            CollectionsStatus = Converter.CastToString(l_objRow["CollectionsStatus"]);
            // Convert.ToDecimal throws on a DB null, unlike the Converter casts, so these columns
            // must hold values.
            FromAmount = Convert.ToDecimal(l_objRow["FromAmount"]);
            ToAmount = Convert.ToDecimal(l_objRow["ToAmount"]);
            StatusDateFrom = Db.ToDateTime(l_objRow["StatusDateFrom"]);
            StatusDateTo = Db.ToDateTime(l_objRow["StatusDateTo"]);
            CommitNumber = Converter.CastToInt(l_objRow["CommitNumber"]);
            InitiatedDateTime = Db.ToDateTime(l_objRow["InitiatedDateTime"]);
            // A missing employee gives a null Name, read here as an empty string; a null
            // InitiatedBy gives EmployeeID 0.
            InitiatedBy = new Employee { EmployeeID = Converter.CastToInt(l_objRow["InitiatedBy"]), Name = Converter.CastToString(l_objRow["Name"]) };
            ExportStartDate = Db.ToDateTime(l_objRow["ExportStartDate"]);
            ExportEndDate = Db.ToDateTime(l_objRow["ExportEndDate"]);
            // FromRow reads the schedule's columns from the same joined row, which the s.* in the
            // select supplies.
            Schedule = BatchSchedule.FromRow(l_objRow);
            IsLoaded = true;
            return Result.Success;
        }

        /// <summary>
        /// Reads a node of the batch settings (BatchSettings.xml): each child element is a key and its value.
        /// </summary>
        public Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_objConfig)
        {
            XmlDocument l_objSettings = new XmlDocument();
            // The file is read again on every call, so edits to it apply to the next call.
            l_objSettings.Load(Site.MapPath("BatchSettings.xml"));
            // The node path is taken relative to the document element, not from the document root.
            XmlNode l_objNode = l_objSettings.DocumentElement.SelectSingleNode(p_sNode);
            if (l_objNode == null)
                return new Result(this, 2, ResultSeverity.Error, "The batch settings have no " + p_sNode + ".");
            foreach (XmlElement l_objValue in l_objNode.ChildNodes.OfType<XmlElement>())
                p_objConfig[l_objValue.Name] = l_objValue.InnerText.Trim();
            return Result.Success;
        }

        /// <summary>
        /// Stores the run with its criteria and its batch schedule; the setup is the one whose code the run shows.
        /// </summary>
        public Result ScheduleCollectionsExportRun(int p_iCommitNumber)
        {
            CommitNumber = p_iCommitNumber;
            // A non-empty Code wins over the key. When no setup matches, the key becomes 0, and
            // Criteria then applies no setup filter.
            CollectionsExportSetup l_objSetup = Billing.CollectionsExportSetup.Find(CollectionsExportSetup.CollectionsExportSetupKey, CollectionsExportSetup.Code);
            // Only the key is copied; the Code and Description already on the property stay as the
            // caller set them.
            CollectionsExportSetup.CollectionsExportSetupKey = l_objSetup.CollectionsExportSetupKey;
            // New runs are stored Dormant, one of the states from which HaltThisRun cancels a run
            // outright.
            Schedule.TaskStatus = BatchTaskStatus.Dormant;
            using (SqliteConnection l_objConnection = Db.Open())
            using (SqliteTransaction l_objTransaction = l_objConnection.BeginTransaction())
            {
                // The schedule row is inserted first because the run row stores
                // Schedule.BatchScheduleKey. Both inserts share one transaction, so if either
                // throws, nothing is committed.
                Schedule.Insert(l_objConnection);
                CollectionsExportRunKey = Db.Insert(l_objConnection, "INSERT INTO CollectionsExportRun (CollectionsExportSetupKey, CollectionsStatus, " +
                    "FromAmount, ToAmount, StatusDateFrom, StatusDateTo, CommitNumber, InitiatedBy, InitiatedDateTime, BatchScheduleKey) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    CollectionsExportSetup.CollectionsExportSetupKey, CollectionsStatus, FromAmount, ToAmount, StatusDateFrom, StatusDateTo,
                    CommitNumber, InitiatedBy.EmployeeID, InitiatedDateTime, Schedule.BatchScheduleKey);
                l_objTransaction.Commit();
            }
            // IsLoaded is set without rereading the row: the properties are the caller's values
            // plus the new key.
            IsLoaded = true;
            return Result.Success;
        }

        /// <summary>
        /// A run that has not started is cancelled before it runs; a running one gets a halt request; a finished
        /// one (or one already halting) is not halted, and the id of the message that says so comes back.
        /// </summary>
        public Result HaltThisRun(ref string p_sMessageID, ref bool p_bHaltJobs)
        {
            int l_iKey = Schedule.BatchScheduleKey;
            // Because || short-circuits, the second change is tried only when the first fails. A
            // Dormant or Waiting run is cancelled; a Running run gets HaltRequested.
            p_bHaltJobs = BatchSchedule.ChangeStatus(l_iKey, BatchTaskStatus.Halted, BatchTaskLastInvocationStatus.Cancelled, BatchTaskStatus.Dormant, BatchTaskStatus.Waiting)
                       || BatchSchedule.ChangeStatus(l_iKey, BatchTaskStatus.HaltRequested, BatchTaskLastInvocationStatus.None, BatchTaskStatus.Running);
            if (p_bHaltJobs)
            {
                BatchLog.Write(l_iKey, "Halt requested.");
            }
            else
            {
                // The schedule is reloaded to tell a finished run, which has a last invocation
                // status, from one already asked to halt. When the halt succeeds, p_sMessageID is
                // left unchanged.
                BatchSchedule l_objSchedule = BatchSchedule.Load(l_iKey);
                p_sMessageID = l_objSchedule.LastInvocationStatus != BatchTaskLastInvocationStatus.None ? _FINISHED_MessageID : _HALTREQUESTED_MessageID;
            }
            // Reloading refreshes Schedule and the export dates so the caller sees the new status;
            // the reload's own Result is what comes back.
            return LoadByKey();
        }

        public IBatchProcessingLogCollection LoadSystemExceptions()
        {
            // These are the exceptions that Run's catch writes under this run key with the
            // CollectionsExport process type.
            return new BatchProcessingLogCollection(ProcessLog.GetSystemExceptions(CollectionsExportRunKey, UserExceptionProcessType.CollectionsExport).GetData());
        }

        public DataTable LoadBatchManagerLog() { return BatchLog.Read(Schedule.BatchScheduleKey); }
        #endregion Component

        #region Batch task
        /// <summary>
        /// Exports the accounts in collections that match the run's criteria to one file in the setup's folder,
        /// committing every CommitNumber accounts and stopping there at a halt request.
        /// </summary>
        public BatchTaskLastInvocationStatus Run(BatchSchedule p_objSchedule)
        {
            // If no run row has this schedule key, Rows[0] throws here, before the try below, so
            // nothing is logged for it in this method.
            CollectionsExportRunKey = Converter.CastToInt(Db.Query("SELECT CollectionsExportRunKey FROM CollectionsExportRun WHERE BatchScheduleKey = @p0",
                                                                   p_objSchedule.BatchScheduleKey).Rows[0][0]);
            // The result of LoadByKey is not checked; Criteria and Export use whatever it loaded.
            LoadByKey();
            int l_iLogKey = p_objSchedule.BatchScheduleKey;
            BatchTaskLastInvocationStatus l_eStatus = BatchTaskLastInvocationStatus.Completed;
            // Only the database row gets the date; the ExportStartDate property keeps the value
            // loaded above.
            SetExportDate("ExportStartDate", DateTime.Now);
            BatchLog.Write(l_iLogKey, "Collections export run " + CollectionsExportRunKey + " started.");
            try
            {
                // The WHERE clause comes from the loaded criteria; the order clause needs its
                // leading space because it is appended straight after that clause.
                DataTable l_objAccounts = Db.Query("SELECT AccountNumber, CustomerName, CollectionsStatus, StatusDate, Balance FROM CollectionsAccount",
                                                   Criteria(), " ORDER BY AccountNumber");
                BatchLog.Write(l_iLogKey, l_objAccounts.Rows.Count + " accounts match the criteria.");
                // With no matching accounts, no file and no activity row are created.
                if (l_objAccounts.Rows.Count == 0)
                {
                    l_eStatus = BatchTaskLastInvocationStatus.CompletedWithNoDataToRun;
                }
                else
                {
                    l_eStatus = Export(l_objAccounts, l_iLogKey);
                }
            }
            catch (Exception e)
            {
                // The process log entry is what LoadSystemExceptions reads back for this run.
                ProcessLog.WriteException(UserExceptionProcessType.CollectionsExport, CollectionsExportRunKey, e.Message);
                BatchLog.Write(l_iLogKey, "The export failed: " + e.Message);
                l_eStatus = BatchTaskLastInvocationStatus.UnhandledException;
            }
            // This line runs after success, no data and any caught exception alike, so the end
            // date is written in each of those outcomes.
            SetExportDate("ExportEndDate", DateTime.Now);
            BatchLog.Write(l_iLogKey, "Collections export run " + CollectionsExportRunKey + " ended: " + l_eStatus + ".");
            return l_eStatus;
        }

        private DBOperativeCollection Criteria()
        {
            DBOperativeCollection l_objOps = new DBOperativeCollection();
            if (CollectionsExportSetup.CollectionsExportSetupKey != NullDefault.IntDefault)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.CollectionsExportSetupKey", ComparisonOperator.Equals, CollectionsExportSetup.CollectionsExportSetupKey));
            // A status made only of spaces counts as not set, and the stored value is compared
            // trimmed.
            if (CollectionsStatus.Trim().Length > 0)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.CollectionsStatus", ComparisonOperator.Equals, CollectionsStatus.Trim()));
            if (FromAmount != NullDefault.DecimalDefault)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.Balance", ComparisonOperator.GreaterThanEqual, FromAmount));
            if (ToAmount != NullDefault.DecimalDefault)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.Balance", ComparisonOperator.LessThanEqual, ToAmount));
            if (StatusDateFrom != NullDefault.DateTimeDefault)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.StatusDate", ComparisonOperator.GreaterThanEqual, StatusDateFrom));
            if (StatusDateTo != NullDefault.DateTimeDefault)
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsAccount.StatusDate", ComparisonOperator.LessThanEqual, StatusDateTo));
            return l_objOps;
        }

        private BatchTaskLastInvocationStatus Export(DataTable p_objAccounts, int p_iLogKey)
        {
            // The cast holds because Clear and LoadByKey both store the concrete
            // CollectionsExportSetup.
            CollectionsExportSetup l_objSetup = (CollectionsExportSetup)CollectionsExportSetup;
            // If the setup has no folder, the site setting is used; a missing setting makes
            // Site.Setting return null, which Path.Combine rejects with an exception that Run
            // catches.
            string l_sFolder = l_objSetup.ExportFolder.Length > 0 ? l_objSetup.ExportFolder : Site.MapPath(Site.Setting("ExportFolder"));
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(l_sFolder);
            // Run 42 gives CollectionsExport_42_ followed by fourteen digits of local time and
            // .csv, so a second export of the same run within one second would reuse the name.
            string l_sFile = Path.Combine(l_sFolder, "CollectionsExport_" + CollectionsExportRunKey + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv");
            // With CommitNumber 0, l_iCommit is 1, so every account is a checkpoint.
            int l_iActivityKey, l_iCount = 0, l_iCommit = Math.Max(CommitNumber, 1);
            using (SqliteConnection l_objConnection = Db.Open())
            {
                // The activity row is created before the file with a count of 0, on a connection
                // closed at once. A later failure leaves the count of the last checkpoint.
                l_iActivityKey = Db.Insert(l_objConnection, "INSERT INTO CollectionsExportActivity (CollectionsExportRunKey, FileName, NumberOfRecordsExported) " +
                                                            "VALUES (@p0, @p1, 0)", CollectionsExportRunKey, l_sFile);
            }
            using (StreamWriter l_objWriter = new StreamWriter(l_sFile))
            {
                l_objWriter.WriteLine(_FILEHeader);
                foreach (DataRow l_objAccount in p_objAccounts.Rows)
                {
                    // Every value is quoted, with inner quotes doubled, so He said "hi" becomes
                    // "He said ""hi""". A DB null becomes an empty quoted field.
                    l_objWriter.WriteLine(string.Join(",", l_objAccount.ItemArray.Select(v => "\"" + Convert.ToString(v, CultureInfo.InvariantCulture).Replace("\"", "\"\"") + "\"")));
                    // For 25 accounts with CommitNumber 10, the checkpoints fall at 10, 20 and 25;
                    // the second test makes the last partial group a checkpoint too.
                    if (++l_iCount % l_iCommit == 0 || l_iCount == p_objAccounts.Rows.Count)
                    {
                        // Flushing first keeps the stored count from running ahead of what has
                        // been handed to the file.
                        l_objWriter.Flush();
                        Db.Execute("UPDATE CollectionsExportActivity SET NumberOfRecordsExported = @p0 WHERE CollectionsExportActKey = @p1", l_iCount, l_iActivityKey);
                        BatchLog.Write(p_iLogKey, l_iCount + " accounts exported to " + l_sFile + ".");
                        // Halt requests are seen only at checkpoints. A request seen at the final
                        // checkpoint still returns Cancelled, though every row has been written.
                        if (BatchSchedule.Load(Schedule.BatchScheduleKey).TaskStatus == BatchTaskStatus.HaltRequested)
                        {
                            BatchLog.Write(p_iLogKey, "Halted at a halt request.");
                            // Returning inside the using disposes the writer, so the file keeps
                            // the rows written so far.
                            return BatchTaskLastInvocationStatus.Cancelled;
                        }
                    }
                }
            }
            return BatchTaskLastInvocationStatus.Completed;
        }

        private void SetExportDate(string p_sColumn, DateTime p_dtDate)
        {
            // The column name is pasted into the SQL; the only callers pass ExportStartDate or
            // ExportEndDate.
            Db.Execute("UPDATE CollectionsExportRun SET " + p_sColumn + " = @p0 WHERE CollectionsExportRunKey = @p1", p_dtDate, CollectionsExportRunKey);
        }
        #endregion Batch task
    }
}
