using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
	/// Typically underscore the page name, e.g, ChildCompany_Edit. Applets that consume multiple pages will have a more generic class name. 
	/// For example: BillingExaminationRecord.
	/// </summary>
    public class CollectionsExportRunKeySearch : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.SearchGridLayout sglDirectDebitRun;
        protected Welririx.UI.Web.Controls.EditBox ebCollectionsExportRunKey;
        protected Welririx.UI.Web.Controls.Grid gdDirectDebitRun;
        protected Welririx.UI.Web.Controls.GridColumn gcCollectionsExportRunKey;
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
