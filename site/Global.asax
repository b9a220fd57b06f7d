<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        Welririx.Core.BatchProcessing.BatchManagerProxy.Start();
    }
</script>
