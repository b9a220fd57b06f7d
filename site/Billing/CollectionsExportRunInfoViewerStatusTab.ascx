<%@ Control Language="C#" Inherits="Welririx.Billing.CollectionsExportRunInfoViewerStatusTab" %>
<w:GroupArea ID="gaStatus" runat="server" GroupingText="Status" />
<w:GroupArea ID="gaAccountDuration" runat="server" GroupingText="Accounts" />
<w:GroupArea ID="gaExceptions" runat="server" GroupingText="Exceptions" />
