<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewFolder.aspx.cs" Inherits="CyleLio.uc.ViewFolder" %>
<%@ Register Src="~/uc/ep_Tree.ascx" TagPrefix="uc1" TagName="ep_Tree" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ViewFolder</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
        <telerik:RadWindowManager ID="PresWin" runat="server">
            <telerik:RadWindow ID="FormProcess" runat="server" />
            <telerik:RadWindow ID="UploadWindow" runat="server" />
            <telerik:RadWindow ID="DZWindow" runat="server" />
            <telerik:RadWindow ID="EditWindow" runat="server" />
            <telerik:RadWindow ID="MetaWindow" runat="server" />
            <telerik:RadWindow ID="UserWindow" runat="server" />
        </telerik:RadWindowManager>
        <input type="text" id="username" runat="server" />
        <asp:TextBox ID="videourl" runat="server" />
        <asp:TextBox ID="P_PK" runat="server" />
        <asp:TextBox ID="ediid" runat="server" />
        <asp:TextBox ID="ediuser" runat="server" />
        <asp:TextBox ID="ediinv" runat="server" />
        <asp:Button ID="DocDoc_Button1" runat="server" Text="Recipients" OnClick="Button1_Click" />
        <telerik:RadDock ID="RadDock1" runat="server">
            <uc1:ep_Tree ID="DocTree" runat="server" />
        </telerik:RadDock>
        <telerik:RadDock ID="RadDock2" runat="server">
            <div id="uxImages" runat="server"></div>
            <div id="editbuttons" runat="server"></div>
            <asp:DataList ID="DataList1" runat="server" OnItemDataBound="DataList1_ItemDataBound">
                <ItemTemplate>
                    <a id="aone" runat="server"><asp:Label ID="Email" runat="server" Text='<%# Eval("Email") %>' /></a>
                </ItemTemplate>
            </asp:DataList>
        </telerik:RadDock>
    </form>
</body>
</html>
