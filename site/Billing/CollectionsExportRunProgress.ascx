<%@ Control Language="C#" Inherits="Welririx.Billing.CollectionsExportRunProgress" %>
<w:GroupArea ID="gaCollectionsExportRunProgress" runat="server" GroupingText="Progress">
  <w:Label ID="lblPercentageProgress" runat="server" Text="Scheduled." />
  <w:Button ID="btnRefresh" runat="server" Text="Refresh" Event="OnClickRefresh" />
</w:GroupArea>
