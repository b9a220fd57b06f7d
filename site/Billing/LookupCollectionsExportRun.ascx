<%@ Control Language="C#" Inherits="Welririx.Billing.LookupCollectionsExportRun" %>
<h1>Look Up Collections Export Runs</h1>
<w:SearchGridLayout ID="sglCollectionsExportRun" runat="server" From="CollectionsExportRun LEFT JOIN CollectionsExportSetup ON CollectionsExportSetup.CollectionsExportSetupKey = CollectionsExportRun.CollectionsExportSetupKey">
  <p>Initiated from <w:EditBox ID="ebInitiatedOnDate" runat="server" DataType="DateTime" /> to <w:EditBox ID="ebInitiatedToDate" runat="server" DataType="DateTime" /></p>
  <p>Amount from <w:EditBox ID="EditBox1" runat="server" DataType="Decimal" /> to <w:EditBox ID="EditBox2" runat="server" DataType="Decimal" /></p>
  <p>Run key <w:EditBox ID="ebCollectionsExportRunKey" runat="server" DataType="Integer" Field="CollectionsExportRun.CollectionsExportRunKey" PopupEvent="OnClickCollectionsExportRunPopup" /></p>
  <p>Export setup code <w:EditBox ID="ebExportSetupCode" runat="server" Field="CollectionsExportSetup.Code" PopupEvent="OnExportSetupCodePopUp" /></p>
  <w:Grid ID="grdCollectionsExportRun" runat="server" KeyField="CollectionsExportRunKey" Selectable="true">
    <w:GridColumn ID="gcCollectionsExportRunKey" runat="server" Field="CollectionsExportRun.CollectionsExportRunKey" Header="Run key" />
    <w:GridColumn ID="gcCode" runat="server" Field="CollectionsExportSetup.Code" Header="Setup" />
    <w:GridColumn ID="gcCollectionsStatus" runat="server" Field="CollectionsExportRun.CollectionsStatus" Header="Collections status" />
    <w:GridColumn ID="gcFromAmount" runat="server" Field="CollectionsExportRun.FromAmount" Header="Amount from" />
    <w:GridColumn ID="gcToAmount" runat="server" Field="CollectionsExportRun.ToAmount" Header="Amount to" />
    <w:GridColumn ID="gcInitiatedDateTime" runat="server" Field="CollectionsExportRun.InitiatedDateTime" Header="Initiated" />
  </w:Grid>
</w:SearchGridLayout>
