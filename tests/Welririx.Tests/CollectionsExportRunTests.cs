// The create screen (start page, run now, its checks) and the export that a run starts.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Welririx.Billing;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>
    /// Drives the collections export create screen through a Client that gets and posts pages, then
    /// checks the database and the export file. StartCreate follows the start page's link to the
    /// create applet. RunNow posts btnGenerate with criteria and refreshes until the summary shows.
    /// RunCount counts stored runs. TheExportRules skips the pages: Schedule stores a run, and Run
    /// passes its schedule key to BatchManagerProxy.RunTask on the test thread and reloads the run
    /// to read the status left behind. Newest runs are found by MAX key, so these checks depend on
    /// no other run being created at the same time.
    /// </summary>
    [Collection("Site")]
    public class CollectionsExportRunTests
    {
        public static Client StartCreate()
        {
            Client l_objClient = new Client().Get("/Default.aspx");
            // The group is the first href on the start page that ends in
            // CollectionsExportRunApplet; with no match it is an empty string.
            return l_objClient.Get(System.Text.RegularExpressions.Regex.Match(l_objClient.Html, "href=\"([^\"]*CollectionsExportRunApplet)\"").Groups[1].Value);
        }

        /// <summary>Creates a run now with the criteria and refreshes until the summary page shows.</summary>
        public static Client RunNow(params string[] p_asCriteria)
        {
            // Criteria are alternating field name and value pairs, such as "ebExportSetup"
            // followed by the code.
            Client l_objClient = StartCreate().Post("btnGenerate", p_asCriteria);
            // At most 30 refreshes 500 ms apart, about 15 seconds; if the summary never shows, the
            // loop just ends and the caller's URL assertion fails.
            for (int i = 0; i < 30 && !l_objClient.Url.Contains("Summary"); i++)
            {
                Thread.Sleep(500);
                // The return value is dropped, so the loop depends on Post updating l_objClient,
                // whose Url it reads.
                l_objClient.Post("btnRefresh");
            }
            return l_objClient;
        }

        public static int RunCount() { return Convert.ToInt32(Db.Query("SELECT COUNT(*) FROM CollectionsExportRun").Rows[0][0]); }

        [Fact]
        public void StartPageStartsTheCreateApplet()
        {
            Client l_objClient = StartCreate();
            Assert.Contains("/Billing/CollectionExportRun.aspx?aid=", l_objClient.Url);
            Assert.Contains("id=\"btnGenerate\"", l_objClient.Html);
        }

        [Fact]
        public void RunNowEndsOnTheSummaryWithItsKeyAndStatus()
        {
            // Each array is one account of the new setup; the export test shows its first value is
            // appended to the returned code in the exported file.
            string l_sCode = SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m });
            Client l_objClient = RunNow("ebExportSetup", l_sCode);
            // The run just created is taken to be the one with the highest key.
            int l_iKey = Convert.ToInt32(Db.Query("SELECT MAX(CollectionsExportRunKey) FROM CollectionsExportRun").Rows[0][0]);
            Assert.Contains("CollectionsExportRunSummary.aspx", l_objClient.Url);
            Assert.Contains("number " + l_iKey + " successfully completed.", l_objClient.Text);
            // The IS NOT NULL condition means a missing InitiatedDateTime leaves no row, and
            // Rows[0] then fails the test.
            Assert.Equal(1L, Db.Query("SELECT InitiatedBy FROM CollectionsExportRun WHERE CollectionsExportRunKey = @p0 AND InitiatedDateTime IS NOT NULL", l_iKey).Rows[0][0]);
        }

        [Fact]
        public void ABadSetupCodeOrAmountsShowTheirMessageAndStoreNothing()
        {
            int l_iRuns = RunCount();
            Client l_objClient = StartCreate().Post("btnGenerate", "ebExportSetup", "NOSUCHCODE");
            Assert.Contains("There is no collections export setup with this code.", l_objClient.Text);
            l_objClient = StartCreate().Post("btnGenerate", "ebFromAmount", "500", "ebToAmount", "100");
            Assert.Contains("The To amount must be above the From amount.", l_objClient.Text);
            // This posts on the page that already holds the To-above-From error.
            l_objClient.Post("btnGenerate", "ebFromAmount", "abc");
            Assert.Contains("Not a valid decimal.", l_objClient.Text);
            // After the rejected "abc", the box is expected to show 500, the value from the
            // previous post.
            Assert.Contains("value=\"500\" name=\"ebFromAmount\"", l_objClient.Html);
            // None of the three rejected posts may store a run.
            Assert.Equal(l_iRuns, RunCount());
        }

        [Fact]
        public void ARunHaltedBeforeItRanOrWithNoDataShowsTheSummary()
        {
            // Each pass schedules a run for tomorrow. RunDueSchedules only picks schedules whose
            // StartingDate has passed, so the timer leaves it alone, and the test writes the
            // outcome itself.
            foreach (string l_sStatus in new[] { "was cancelled before run.", "had no run data." })
            {
                Client l_objClient = StartCreate().Post("rbProcessingMethod", "rbProcessingMethod", "1")
                    .Post("btnGenerate", "ebCollectionsExportStartDateTime", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                // The newest schedule is assumed to belong to the run just created.
                Db.Execute("UPDATE BatchSchedule SET LastInvocationStatus = @p0 WHERE BatchScheduleKey = (SELECT MAX(BatchScheduleKey) FROM BatchSchedule)",
                           l_sStatus.StartsWith("was") ? BatchTaskLastInvocationStatus.HaltedBeforeRun : BatchTaskLastInvocationStatus.NoDataForRun);
                Assert.Contains(l_sStatus, l_objClient.Post("btnRefresh").Text);
            }
        }

        [Fact]
        public void ARunExportsExactlyTheMatchingAccounts()
        {
            // Of the four accounts, only account 1 meets every criterion. Account 2's date, 11-15,
            // is after the 11-10 upper bound; account 3 is AGENCY; account 4's date, 09-01, is
            // before 10-01.
            string l_sCode = SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m }, new object[] { "2", "PRECOLL", "2026-11-15", 900m },
                                                  new object[] { "3", "AGENCY", "2026-11-01", 200m }, new object[] { "4", "PRECOLL", "2026-09-01", 300m });
            RunNow("ebExportSetup", l_sCode, "ebCollectionsStatus", "PRECOLL", "ebFromAmount", "100", "ebToAmount", "1000",
                   "ebCollectionStatusDate", "2026-10-01", "ebCollectionsStatusDateTo", "2026-11-10");
            DataRow l_objActivity = Db.Query("SELECT * FROM CollectionsExportActivity ORDER BY CollectionsExportActKey DESC LIMIT 1").Rows[0];
            string[] l_asLines = File.ReadAllLines((string)l_objActivity["FileName"]);
            Assert.Equal(1L, l_objActivity["NumberOfRecordsExported"]);
            // Two lines: a first line, then the one exported account.
            Assert.Equal(2, l_asLines.Length);
            // The account is written quoted, as the code followed by the account's first value.
            Assert.StartsWith("\"" + l_sCode + "1\"", l_asLines[1]);
        }

        /// <summary>A run of the setup's accounts, stored and claimed as the batch manager does, then run by the export task.</summary>
        private static CollectionsExportRun Schedule(string p_sCode, int p_iCommitNumber)
        {
            CollectionsExportRun l_objRun = new CollectionsExportRun();
            l_objRun.CollectionsExportSetup.Code = p_sCode;
            // A start date of tomorrow keeps the timer's RunDueSchedules from running the schedule
            // before the test does.
            l_objRun.Schedule.TimeSchedule.StartingDate = DateTime.Now.AddDays(1);
            // RunTask looks this type up in BatchManagerProxy's own assembly, so the export task
            // has to live there.
            l_objRun.Schedule.Task.Moniker = "Welririx.Billing.CollectionsExportRun";
            Assert.True(l_objRun.ScheduleCollectionsExportRun(p_iCommitNumber).IsSuccess);
            return l_objRun;
        }

        private static BatchTaskLastInvocationStatus Run(CollectionsExportRun p_objRun)
        {
            // RunTask only runs if the schedule is still Dormant. It then sets it back to Dormant
            // with the task's status, or with UnhandledException if the task threw.
            BatchManagerProxy.RunTask(p_objRun.Schedule.BatchScheduleKey, BatchTaskStatus.Dormant);
            // Reloading is needed because the status is written to the stored schedule, not to
            // this object.
            p_objRun.LoadByKey();
            return p_objRun.Schedule.LastInvocationStatus;
        }

        [Fact]
        public void TheExportRules()
        {
            // No matching account.
            Assert.Equal(BatchTaskLastInvocationStatus.CompletedWithNoDataToRun, Run(Schedule(SiteFixture.AddSetup(), 10)));

            // Halted before it runs: cancelled, nothing exported.
            CollectionsExportRun l_objRun = Schedule(SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m }), 10);
            // These are outputs: l_bHalted tells whether the halt took, and l_sMessage gives the
            // reason when it did not.
            string l_sMessage = ""; bool l_bHalted = false;
            l_objRun.HaltThisRun(ref l_sMessage, ref l_bHalted);
            Assert.True(l_bHalted);
            Assert.Equal(BatchTaskLastInvocationStatus.Cancelled, Run(l_objRun));
            // No activity row for the run means nothing was exported.
            Assert.Equal(0, Db.Query("SELECT * FROM CollectionsExportActivity WHERE CollectionsExportRunKey = @p0", l_objRun.CollectionsExportRunKey).Rows.Count);
            l_objRun.HaltThisRun(ref l_sMessage, ref l_bHalted);
            Assert.False(l_bHalted);
            Assert.Equal("RUNALREADYFINISHED", l_sMessage);

            // Halted while it runs: it stops at the next commit.
            l_objRun = Schedule(SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m }, new object[] { "2", "PRECOLL", "2026-11-01", 150m }), 1);
            // This moves the schedule to Running the way RunTask would, without running the task,
            // so the halt reaches a run that counts as running.
            BatchSchedule.ChangeStatus(l_objRun.Schedule.BatchScheduleKey, BatchTaskStatus.Running, BatchTaskLastInvocationStatus.None, BatchTaskStatus.Dormant);
            l_objRun.HaltThisRun(ref l_sMessage, ref l_bHalted);
            Assert.True(l_bHalted);
            // The task's Run is called directly, with a commit size of 1. Example: of the two
            // accounts, one is committed before the halt is seen, so one record is exported.
            Assert.Equal(BatchTaskLastInvocationStatus.Cancelled, new CollectionsExportRun().Run(l_objRun.Schedule));
            Assert.Equal(1L, Db.Query("SELECT NumberOfRecordsExported FROM CollectionsExportActivity WHERE CollectionsExportRunKey = @p0", l_objRun.CollectionsExportRunKey).Rows[0][0]);

            // An error is recorded as an exception of the run.
            string l_sCode = SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m });
            // GetTempFileName creates an empty file, so its path is a file, not a folder, and
            // writing the export there fails.
            string l_sNotAFolder = Path.GetTempFileName();
            Db.Execute("UPDATE CollectionsExportSetup SET ExportFolder = @p0 WHERE Code = @p1", l_sNotAFolder, l_sCode);
            l_objRun = Schedule(l_sCode, 10);
            Assert.Equal(BatchTaskLastInvocationStatus.UnhandledException, Run(l_objRun));
            // The failure is stored as exactly one exception of the run.
            Assert.Equal(1, l_objRun.LoadSystemExceptions().Count);
        }
    }
}
