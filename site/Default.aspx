<%@ Page Language="C#" Inherits="Welririx.UI.Web.StartPage" %>
<!DOCTYPE html>
<html>
<head><title>Collections Export</title></head>
<body>
  <h1>Collections Export</h1>
  <form id="form1" runat="server">
    <asp:Label ID="lblMessage" runat="server" />
    <ul>
      <li><a id="CreateCollectionsExportRun" href="Default.aspx?applet=Welririx.Billing.CollectionsExportRunApplet">Create collections export run</a></li>
      <li><a id="LookupCollectionsExportRuns" href="Default.aspx?applet=Welririx.Billing.LookupCollectionsExportRunApplet">Look up collections export runs</a></li>
    </ul>
  </form>
</body>
</html>
