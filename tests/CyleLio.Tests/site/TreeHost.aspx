<%@ Page Language="C#" EnableSessionState="True" %>
<%@ Register Src="~/uc/ep_Tree.ascx" TagName="ep_Tree" TagPrefix="uc" %>
<%-- Test-only page (copied into the site at 002_CyleLio/src/test/ with WITH_TEST_PAGES=1): the larger program's host of
     the documents tree, which calls its public folderTree(?folder=) or publicTree(?pub=) that nothing in 002 calls. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack) return;
        if (Request.QueryString["folder"] != null) DocTree.folderTree(Request.QueryString["folder"]);
        if (Request.QueryString["pub"] != null) DocTree.publicTree(Request.QueryString["pub"]);
    }
</script>
<html><body><form id="form1" runat="server"><asp:ScriptManager ID="sm" runat="server" /><uc:ep_Tree ID="DocTree" runat="server" /></form></body></html>
