using Welririx.Billing;
using System;

namespace Welririx.Billing
{
    /// <summary>
    /// Typically underscore the page name, e.g, ChildCompany_Edit. Applets that consume multiple pages will have a more generic class name. 
    /// For example: BillingExaminationRecord.
    /// </summary>
    public class CollectionsExportRunProgress : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaCollectionsExportRunProgress;
        protected Welririx.UI.Web.Controls.Label lblPercentageProgress;
        protected Welririx.UI.Web.Controls.Button btnRefresh;
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
