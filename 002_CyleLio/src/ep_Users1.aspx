<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Users1.aspx.cs" Inherits="CyleLio.ep_Users1" %>
<%@ Register Src="~/uc/ep_Users.ascx" TagName="ep_Users" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Users</title></head>
<body>
    <form id="form1" runat="server">
    <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
    <asp:Button ID="Default_Private" runat="server" Text="Private" OnClick="Default_Private_Click" />
    <asp:Button ID="Default_Public" runat="server" Text="Public" OnClick="Default_Public_Click" />
    <uc:ep_Users ID="DocCon" runat="server" />
    <uc:ep_Users ID="DocConPublic" runat="server" Visible="false" />
    </form>
</body>
</html>
