<%@ Page Language="C#" %>
<%-- Test-only page (copied into the site at 002_CyleLio/src/test/ by scripts/start.sh with WITH_TEST_PAGES): ?user=x writes x's roles, comma-separated. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write(string.Join(",", Roles.GetRolesForUser(Request.QueryString["user"])));
    }
</script>
