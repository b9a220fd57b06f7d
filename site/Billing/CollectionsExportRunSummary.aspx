<%@ Page Language="C#" Inherits="Welririx.Billing.CollectionsExportRunSummary" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Collections Export Run Summary</title><link rel="stylesheet" href="../Site.css" /></head>
<body>
  <h1>Collections Export Run Summary</h1>
  <form id="form1" runat="server">
    <p><w:Label ID="lbladded" runat="server" Text="The collections export run" />
       <w:Label ID="lblCollectionsExportRun" runat="server" Text="number" />
       <w:Label ID="lblCollectionsExportRunKey" runat="server" CompID="CollectionsExportRun" Property="CollectionsExportRunKey" Event="OnClickCollectionsExportRunInfoviewer" />
       <w:Label ID="lblCompletionStatus" runat="server" /></p>
    <w:TextTemplate ID="ttTotalTime" runat="server"><w:Label ID="lblTotalTime" runat="server" Text="Elapsed time: " /><w:Label ID="lblElapsedTime" runat="server" /></w:TextTemplate>
    <w:TextTemplate ID="ttCompletionTime" runat="server"><w:Label ID="lblCompletiontime" runat="server" Text="Completed at: " /><w:Label ID="lblCompletedTime" runat="server" /></w:TextTemplate>
    <p><w:Label ID="lblAddAnother" runat="server" Text="Add another collections export run" Event="OnClickAddAnotherCollectionsExportRun" /></p>
    <w:NavigationBar ID="nbCreateCollectionsExportRunSummary" runat="server" />
  </form>
</body>
</html>
