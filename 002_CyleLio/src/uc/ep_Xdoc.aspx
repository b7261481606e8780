<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Xdoc.aspx.cs" Inherits="CyleLio.uc.ep_Xdoc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ep_Xdoc</title>
    <script type="text/javascript">
        function openEdiArchive(what, invoice, oid) {
            location.href = 'ep_Xdoc.aspx?oid=' + encodeURIComponent(oid) + '&invoice=' + encodeURIComponent(invoice) + '&p=' + what;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
        <telerik:RadWindowManager ID="PresWin" runat="server">
            <telerik:RadWindow ID="UserWindow" runat="server" />
        </telerik:RadWindowManager>
        <input type="text" id="username" runat="server" />
        <asp:TextBox ID="videourl" runat="server" />
        <asp:TextBox ID="P_PK" runat="server" />
        <asp:TextBox ID="ediid" runat="server" />
        <asp:TextBox ID="ediuser" runat="server" />
        <asp:TextBox ID="ediinv" runat="server" />
        <asp:Button ID="DocDoc_Button1" runat="server" Text="Documents" OnClick="Button1_Click" />
        <telerik:RadSplitter ID="uxRadSplitter" runat="server">
            <telerik:RadPane ID="uxEditorPane" runat="server">
                <iframe id="myframe" runat="server"></iframe>
            </telerik:RadPane>
            <telerik:RadSplitBar ID="RadSplitbar1" runat="server" />
            <telerik:RadPane ID="uxImagesPane" runat="server">
                <div id="uxImages" runat="server"></div>
                <div id="editbuttons" runat="server"></div>
                <asp:DataList ID="DataList1" runat="server" OnItemDataBound="DataList1_ItemDataBound">
                    <ItemTemplate>
                        <div id="myrow" runat="server"><asp:Label ID="ordid" runat="server" Text='<%# Eval("p_pk") %>' /></div>
                    </ItemTemplate>
                </asp:DataList>
            </telerik:RadPane>
        </telerik:RadSplitter>
    </form>
</body>
</html>
