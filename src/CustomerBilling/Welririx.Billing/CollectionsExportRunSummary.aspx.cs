/*
 * Code-behind for the collections export run summary page, holding only protected fields for its
 * head, form, labels, text templates and navigation bar, plus an empty Page_Load. ASP.NET assigns
 * each field when the markup declares a control with the same ID, so a field renamed without its
 * markup ID stays null.
 */
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.Billing;

namespace Welririx.Billing
{
    /// <summary>
    /// Typically underscore the page name, e.g, ChildCompany_Edit. Applets that consume multiple pages will have a more generic class name. 
    /// For example: BillingExaminationRecord.
    /// </summary>
    public class CollectionsExportRunSummary : Welririx.UI.Web.Controls.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Welririx.UI.Web.Controls.Label lbladded;
        protected Welririx.UI.Web.Controls.Label lblCollectionsExportRun;
        protected Welririx.UI.Web.Controls.Label lblCollectionsExportRunKey;
        /// <summary>
        /// Total time and completion time each get a TextTemplate next to labels that likely hold
        /// the caption and the value.
        /// </summary>
        protected Welririx.UI.Web.Controls.TextTemplate ttTotalTime;
        protected Welririx.UI.Web.Controls.Label lblTotalTime;
        protected Welririx.UI.Web.Controls.Label lblElapsedTime;
        protected Welririx.UI.Web.Controls.TextTemplate ttCompletionTime;
        protected Welririx.UI.Web.Controls.Label lblCompletiontime;
        protected Welririx.UI.Web.Controls.Label lblCompletedTime;
        protected Welririx.UI.Web.Controls.Label lblAddAnother;
        protected Welririx.UI.Web.Controls.NavigationBar nbCreateCollectionsExportRunSummary;
        /// <summary>
        /// Page_Load is empty, so this class sets no control value on any request.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
