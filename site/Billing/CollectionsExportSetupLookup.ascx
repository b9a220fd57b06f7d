<%@ Control Language="C#" %>
<h1>Collections Export Setups</h1>
<w:SearchGridLayout ID="sglCollectionsExportSetup" runat="server" From="CollectionsExportSetup">
  <p>Code <w:EditBox ID="ebCode" runat="server" Field="CollectionsExportSetup.Code" /></p>
  <w:Grid ID="grdCollectionsExportSetup" runat="server" KeyField="CollectionsExportSetupKey" Selectable="true">
    <w:GridColumn ID="gcCode" runat="server" Field="CollectionsExportSetup.Code" Header="Code" />
    <w:GridColumn ID="gcCollectionsExportSetupKey" runat="server" Field="CollectionsExportSetup.CollectionsExportSetupKey" Header="Key" />
    <w:GridColumn ID="gcDescription" runat="server" Field="CollectionsExportSetup.Description" Header="Description" />
  </w:Grid>
</w:SearchGridLayout>
