/*
 * Declares a Page subclass whose Page_Load handler runs no code.
 */
using System;
using Welririx.UI.Web.Controls;
namespace Welririx.Billing
{
	public class CollectionExportRun : Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
