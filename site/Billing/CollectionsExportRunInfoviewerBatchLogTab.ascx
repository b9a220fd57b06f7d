<%@ Control Language="C#" %>
<w:Grid ID="grdBatchLog" runat="server">
  <w:GridColumn ID="LogDateTime" runat="server" Header="When" />
  <w:GridColumn ID="Message" runat="server" Header="Log" />
</w:Grid>
