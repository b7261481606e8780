<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_ChatR.aspx.cs" Inherits="CyleLio.uc.ep_ChatR" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ep_ChatR</title>
</head>
<body>
    <form id="form1" runat="server">
        <input type="text" id="invid" runat="server" />
        <input type="text" id="user" runat="server" />
        <input type="text" id="chmode" runat="server" />
    </form>
</body>
</html>
