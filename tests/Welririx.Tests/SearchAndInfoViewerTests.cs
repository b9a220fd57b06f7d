// The search screens (look up runs, setup popup, criteria) and the info viewer of a run.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>
    /// Exercises the run lookup search, the setup search popup, the search criteria and the info
    /// viewer of a run, reusing CollectionsExportRunTests.StartCreate and RunNow to reach the
    /// create screen and make runs. Search results are read back as HTML, so a run is found by its
    /// key in a table cell. The info viewer is reached by getting the window that a posted link
    /// opens. Criteria are also checked directly with Db.Query: a quoted value matches nothing, and
    /// a bad field name is refused.
    /// </summary>
    [Collection("Site")]
    public class SearchAndInfoViewerTests
    {
        [Fact]
        public void LookUpRunsByInitiatedDateRange()
        {
            CollectionsExportRunTests.RunNow();
            int l_iKey = Convert.ToInt32(Db.Query("SELECT MAX(CollectionsExportRunKey) FROM CollectionsExportRun").Rows[0][0]);
            Client l_objClient = new Client().Get("/Default.aspx?applet=Welririx.Billing.LookupCollectionsExportRunApplet");
            string l_sToday = DateTime.Today.ToString("yyyy-MM-dd"), l_sTomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // A run initiated today falls between today and tomorrow.
            Assert.Matches("<td>" + l_iKey + "</td>", l_objClient.Post("SearchButton", "ebInitiatedOnDate", l_sToday, "ebInitiatedToDate", l_sTomorrow).Html);
            // Starting tomorrow leaves out today's run; the empty To box does not narrow the
            // search.
            Assert.DoesNotMatch("<td>" + l_iKey + "</td>", l_objClient.Post("SearchButton", "ebInitiatedOnDate", l_sTomorrow, "ebInitiatedToDate", "").Html);
        }

        [Fact]
        public void PickASetupThroughThePopupIntoTheCreateScreen()
        {
            string l_sCode = SiteFixture.AddSetup();
            // Opening the popup also posts the other fields, so the From amount of 5 has to come
            // back with the selection.
            Client l_objClient = CollectionsExportRunTests.StartCreate().Post("ebExportSetup|popup", "ebFromAmount", "5", "ebExportSetup", l_sCode);
            Assert.Contains("SearchHost.aspx", l_objClient.Url);
            // Select needs a selected row; with none, OnClickSelect fails with "Choose a row
            // first." and the page stays on the search.
            l_objClient.Post("SearchSelectButton", "grdCollectionsExportSetup", "0");
            Assert.Contains("CollectionExportRun.aspx", l_objClient.Url);
            Assert.Matches("value=\"" + l_sCode + "\" name=\"ebExportSetup\"", l_objClient.Html);
            Assert.Matches("value=\"5\" name=\"ebFromAmount\"", l_objClient.Html);
        }

        [Fact]
        public void TheCriteriaRules()
        {
            string l_sCode = SiteFixture.AddSetup();
            // The first criterion limits the count to the new setup, so each call returns 0 or 1.
            Func<ComparisonOperator, object, int> l_objCount = (op, value) =>
            {
                DBOperativeCollection l_objOps = new DBOperativeCollection();
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsExportSetup.Code", ComparisonOperator.Equals, l_sCode));
                l_objOps.Add(new IDOperativeByCommonID("Billing", "CollectionsExportSetup.Code", op, value));
                return Db.Query("SELECT Code FROM CollectionsExportSetup", l_objOps, "").Rows.Count;
            };
            // Greater-or-equal and less-or-equal with the same value both include the equal row.
            Assert.Equal(1, l_objCount(ComparisonOperator.GreaterThanEqual, l_sCode));
            Assert.Equal(1, l_objCount(ComparisonOperator.LessThanEqual, l_sCode));
            Assert.Equal(1, l_objCount(ComparisonOperator.IsNotNull, null));
            // The quote is compared as part of the value, so no code equals it.
            Assert.Equal(0, l_objCount(ComparisonOperator.Equals, l_sCode + "' OR '1'='1"));
            // An invalid field name is refused when the criterion is built, before any query runs.
            Assert.Throws<ArgumentException>(() => new IDOperativeByCommonID("Billing", "Code; DROP TABLE x", ComparisonOperator.Equals, 1));

            // An empty field of the search layout narrows nothing; a filled one does.
            Client l_objClient = new Client().Get("/Default.aspx?applet=Welririx.Billing.LookupCollectionsExportRunApplet").Post("ebExportSetupCode|popup");
            // PerformSearch skips boxes whose trimmed text is empty, so no criterion is added and
            // the setup is listed.
            Assert.Contains(l_sCode, l_objClient.Post("SearchButton", "ebCode", "").Text);
            Assert.DoesNotContain(l_sCode, l_objClient.Post("SearchButton", "ebCode", "NOSUCHCODE").Text);
        }

        [Fact]
        public void TheStatusTabShowsTheAccountsExportedAndTheFile()
        {
            string l_sCode = SiteFixture.AddSetup(new object[] { "1", "PRECOLL", "2026-11-01", 150m }, new object[] { "2", "PRECOLL", "2026-11-01", 250m });
            // Posting the key label opens the info viewer in another window; OpenedWindow is its
            // address.
            Client l_objClient = CollectionsExportRunTests.RunNow("ebExportSetup", l_sCode).Post("lblCollectionsExportRunKey");
            l_objClient.Get(l_objClient.OpenedWindow);
            // Both accounts meet the default criteria, so two are exported.
            Assert.Contains("2 accounts exported", l_objClient.Text);
            Assert.Contains("Export File: " + Db.Query("SELECT FileName FROM CollectionsExportActivity ORDER BY CollectionsExportActKey DESC LIMIT 1").Rows[0][0], l_objClient.Text);
            Assert.Contains("by Billing Administrator", l_objClient.Text);
        }

        /// <summary>A run-now run on the summary, its info viewer open, and a run scheduled for tomorrow just before it.</summary>
        private static Client InfoViewerAfterAScheduledRun(out int p_iScheduledKey)
        {
            // The scheduled run is created first, so the run-now run made next gets a higher key.
            Client l_objClient = CollectionsExportRunTests.StartCreate().Post("rbProcessingMethod", "rbProcessingMethod", "1")
                .Post("btnGenerate", "ebCollectionsExportStartDateTime", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            p_iScheduledKey = Convert.ToInt32(Db.Query("SELECT MAX(CollectionsExportRunKey) FROM CollectionsExportRun").Rows[0][0]);
            l_objClient = CollectionsExportRunTests.RunNow().Post("lblCollectionsExportRunKey");
            return l_objClient.Get(l_objClient.OpenedWindow);
        }

        [Fact]
        public void CancelWithYesHaltsAScheduledRun()
        {
            int l_iScheduledKey;
            // Previous looks up the highest key below the current one, which is the scheduled run.
            Client l_objClient = InfoViewerAfterAScheduledRun(out l_iScheduledKey).Post("btnPrevious");
            Assert.Contains("Collections Export Run " + l_iScheduledKey, l_objClient.Text);
            Assert.Contains("Do you want to cancel this collections export run?", l_objClient.Post("btnCancel").Text);
            Assert.Matches("id=\"btnCancel\"[^>]*disabled|disabled[^>]*id=\"btnCancel\"", l_objClient.Post("__MessageBox|Yes").Html);
            Assert.Equal(2L, Db.Query("SELECT LastInvocationStatus FROM BatchSchedule s JOIN CollectionsExportRun r ON r.BatchScheduleKey = s.BatchScheduleKey WHERE r.CollectionsExportRunKey = @p0", l_iScheduledKey).Rows[0][0]);
        }

        [Fact]
        public void TheTabAndNextPreviousRules()
        {
            int l_iScheduledKey;
            Client l_objClient = InfoViewerAfterAScheduledRun(out l_iScheduledKey);
            string l_sLast = "Collections Export Run " + (l_iScheduledKey + 1);
            // Past the last key, NavigationKey returns empty and MoveTo keeps the current key.
            // Example: the viewer stays on the run-now run, scheduled key + 1.
            Assert.Contains(l_sLast, l_objClient.Post("btnNext").Text);
            Assert.Contains("ended: Completed", l_objClient.Post("tpCollectionsExportRun|tabLogs").Text);
            l_objClient.Post("btnPrevious");
            Assert.Contains("Collections Export Run " + l_iScheduledKey, l_objClient.Text);
            // The scheduled run has not run, so its logs show no end line.
            Assert.DoesNotContain("ended:", l_objClient.Text);
            Assert.Contains("When Exception", l_objClient.Post("tpCollectionsExportRun|tabExceptions").Text);
        }
    }
}
