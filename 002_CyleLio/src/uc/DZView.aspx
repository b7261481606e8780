<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<%@ Register Src="DZ.ascx" TagName="DZ" TagPrefix="uc" %>
<html>
<head runat="server"><title>Deep Zoom</title></head>
<body>
<form id="form1" runat="server">
<uc:DZ ID="DZ1" runat="server" />
</form>
</body>
</html>
