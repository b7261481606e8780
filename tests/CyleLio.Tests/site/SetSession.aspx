<%@ Page Language="C#" EnableSessionState="True" %>
<%-- Test-only page (copied into the site at 002_CyleLio/src/test/ by scripts/test.sh): sets the session values
     that the larger program would set and nothing in 002 sets: every query-string pair becomes Session[key] = value. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        foreach (string key in Request.QueryString.AllKeys) Session[key] = Request.QueryString[key];
        System.Collections.Specialized.NameValueCollection body = HttpUtility.ParseQueryString(new System.IO.StreamReader(Request.InputStream).ReadToEnd());
        foreach (string key in body.AllKeys) Session[key] = body[key]; // POSTed as text/plain: values with markup (request validation skips it)
        Response.Write("ok " + Session.SessionID);
    }
</script>
