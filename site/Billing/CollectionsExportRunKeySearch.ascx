<%@ Control Language="C#" Inherits="Welririx.Billing.CollectionsExportRunKeySearch" %>
<h1>Collections Export Runs</h1>
<w:SearchGridLayout ID="sglDirectDebitRun" runat="server" From="CollectionsExportRun LEFT JOIN CollectionsExportSetup ON CollectionsExportSetup.CollectionsExportSetupKey = CollectionsExportRun.CollectionsExportSetupKey">
  <p>Run key <w:EditBox ID="ebCollectionsExportRunKey" runat="server" DataType="Integer" Field="CollectionsExportRun.CollectionsExportRunKey" /></p>
  <w:Grid ID="gdDirectDebitRun" runat="server" KeyField="CollectionsExportRunKey" Selectable="true">
    <w:GridColumn ID="gcCollectionsExportRunKey" runat="server" Field="CollectionsExportRun.CollectionsExportRunKey" Header="Run key" />
    <w:GridColumn ID="gcCode" runat="server" Field="CollectionsExportSetup.Code" Header="Setup" />
    <w:GridColumn ID="gcInitiatedDateTime" runat="server" Field="CollectionsExportRun.InitiatedDateTime" Header="Initiated" />
  </w:Grid>
</w:SearchGridLayout>
