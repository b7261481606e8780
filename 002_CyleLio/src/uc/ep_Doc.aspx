<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Doc.aspx.cs" Inherits="CyleLio.uc.ep_Doc" %>
<!DOCTYPE html>
<html>
<head>
    <title>ep_Doc</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
