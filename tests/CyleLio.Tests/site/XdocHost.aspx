<%@ Page Language="C#" Inherits="CyleLio.uc.ep_Xdoc" %>
<%-- Test-only page (copied into the site at 002_CyleLio/src/test/ with WITH_TEST_PAGES=1): uc/ep_Xdoc's code with its
     document list bound to the invoice ?invoice= and the documents ?rows= (comma-separated), as Button1 binds them. --%>
<script runat="server">
    protected override void OnLoadComplete(EventArgs e)
    {
        System.Data.DataTable rows = new System.Data.DataTable();
        rows.Columns.Add("p_pk");
        foreach (string pk in Request.QueryString["rows"].Split(',')) rows.Rows.Add(pk);
        ediinv.Text = Request.QueryString["invoice"];
        DataList1.DataSource = rows;
        DataList1.DataBind();
    }
</script>
<html><body><form id="form1" runat="server"><asp:TextBox ID="ediinv" runat="server" />
<asp:DataList ID="DataList1" runat="server" OnItemDataBound="DataList1_ItemDataBound"><ItemTemplate><div id="myrow" runat="server"><asp:Label ID="ordid" runat="server" Text='<%# Eval("p_pk") %>' /></div></ItemTemplate></asp:DataList>
</form></body></html>
