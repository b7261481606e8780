<%@ Page Language="C#" EnableSessionState="True" %>
<%@ Register Src="~/uc/ep_Users.ascx" TagName="ep_Users" TagPrefix="uc" %>
<%-- Test-only page (copied into the site at 002_CyleLio/src/test/ with WITH_TEST_PAGES=1): the larger program's host of
     the users panel, which calls its public publicTree(?pub=) that nothing in 002 calls. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["pub"] != null) DocCon.publicTree(Request.QueryString["pub"]);
    }
</script>
<html><body><form id="form1" runat="server"><asp:ScriptManager ID="sm" runat="server" /><uc:ep_Users ID="DocCon" runat="server" /></form></body></html>
