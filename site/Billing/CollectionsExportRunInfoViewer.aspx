<%@ Page Language="C#" Inherits="Welririx.Billing.CollectionsExportRunInfoViewer" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Collections Export Run</title><link rel="stylesheet" href="../Site.css" /></head>
<body>
  <form id="form1" runat="server">
    <h1>Collections Export Run <w:Label ID="lblCollectionsExportRunKey" runat="server" CompID="CollectionsExportRun" Property="CollectionsExportRunKey" /></h1>
    <w:TabPane ID="tpCollectionsExportRun" runat="server">
      <w:Tab ID="tabStatus" runat="server" Text="Status" Event="OnClickStatusTab" />
      <w:Tab ID="tabExceptions" runat="server" Text="Exceptions" Event="OnClickExceptionTab" />
      <w:Tab ID="tabLogs" runat="server" Text="Log" Event="OnClickBatchLogTab" />
    </w:TabPane>
    <w:NavigationBar ID="nbInfoViewer" runat="server" KeyField="CollectionsExportRun.CollectionsExportRunKey">
      <w:Button ID="btnPrevious" runat="server" Text="Previous" Event="InfoPreviousButtonClicked" />
      <w:Button ID="btnNext" runat="server" Text="Next" Event="InfoNextButtonClicked" />
      <w:Button ID="btnCancel" runat="server" Text="Cancel run" Event="OnClickCancel" />
    </w:NavigationBar>
  </form>
</body>
</html>
