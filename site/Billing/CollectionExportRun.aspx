<%@ Page Language="C#" Inherits="Welririx.Billing.CollectionExportRun" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create Collections Export Run</title><link rel="stylesheet" href="../Site.css" /></head>
<body>
  <h1>Create Collections Export Run</h1>
  <form id="form1" runat="server">
    <w:GroupArea ID="gaCriteria" runat="server" GroupingText="Criteria">
      <p>Export setup code <w:EditBox ID="ebExportSetup" runat="server" CompID="CollectionsExportRun" Property="CollectionsExportSetup.Code" PopupEvent="OnPopupSelectSetupCode" /></p>
      <p>Collections status <w:EditBox ID="ebCollectionsStatus" runat="server" CompID="CollectionsExportRun" Property="CollectionsStatus" /></p>
      <p>Amount from <w:EditBox ID="ebFromAmount" runat="server" DataType="Decimal" CompID="CollectionsExportRun" Property="FromAmount" />
         to <w:EditBox ID="ebToAmount" runat="server" DataType="Decimal" CompID="CollectionsExportRun" Property="ToAmount" /></p>
      <p>Collections status date from <w:EditBox ID="ebCollectionStatusDate" runat="server" DataType="DateTime" CompID="CollectionsExportRun" Property="StatusDateFrom" />
         to <w:EditBox ID="ebCollectionsStatusDateTo" runat="server" DataType="DateTime" CompID="CollectionsExportRun" Property="StatusDateTo" /></p>
    </w:GroupArea>
    <w:GroupArea ID="gaProcessing" runat="server" GroupingText="Processing method">
      <w:RadioList ID="rbProcessingMethod" runat="server" Event="OnProcessingMethodChange" RepeatDirection="Horizontal">
        <asp:ListItem Value="0" Text="Run Now" Selected="True" />
        <asp:ListItem Value="1" Text="Schedule For" />
      </w:RadioList>
      <p>Start <w:EditBox ID="ebCollectionsExportStartDateTime" runat="server" DataType="DateTime" Enabled="false" /></p>
    </w:GroupArea>
    <w:UserControlContainer ID="uccCollectionsExportRunProgress" runat="server" />
    <w:NavigationBar ID="nbCreateCollectionsExportRun" runat="server">
      <w:Button ID="btnGenerate" runat="server" Text="Export" Event="OnExportClick" />
      <w:Button ID="btnCancel" runat="server" Text="Cancel" Event="OnClickCancel" />
    </w:NavigationBar>
  </form>
</body>
</html>
