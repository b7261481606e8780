<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="_Default.aspx.cs" Inherits="CyleLio._Default" %>
<!DOCTYPE html>
<html>
<head><title>CyleLio</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
