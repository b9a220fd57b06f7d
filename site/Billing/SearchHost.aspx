<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Search</title><link rel="stylesheet" href="../Site.css" /></head>
<body>
  <form id="form1" runat="server">
    <w:UserControlContainer ID="uccSearch" runat="server" />
    <w:NavigationBar ID="SearchDefaultNavBar" runat="server">
      <w:Button ID="SearchButton" runat="server" Text="Search" Event="PerformSearch" />
      <w:Button ID="SearchSelectButton" runat="server" Text="Select" Event="OnClickSelect" />
      <w:Button ID="SearchCloseButton" runat="server" Text="Close" Event="OnClickClose" />
    </w:NavigationBar>
  </form>
</body>
</html>
