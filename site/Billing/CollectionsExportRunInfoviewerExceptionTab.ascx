<%@ Control Language="C#" %>
<w:Grid ID="grdSystemExceptions" runat="server">
  <w:GridColumn ID="ExceptionDateTime" runat="server" Header="When" />
  <w:GridColumn ID="Message" runat="server" Header="Exception" />
</w:Grid>
