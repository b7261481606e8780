<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewImage.aspx.cs" Inherits="CyleLio.uc.ViewImage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ViewImage</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="docnum" runat="server" />
        <div id="doccon" runat="server"></div>
    </form>
</body>
</html>
