using Welririx.Billing;
using System;

namespace Welririx.Billing
{
    /// <summary>
    /// Typically underscore the page name, e.g, ChildCompany_Edit. Applets that consume multiple pages will have a more generic class name. 
    /// For example: BillingExaminationRecord.
    /// </summary>
    public class LookupCollectionsExportRun : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
