<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<%@ Register Src="CreateUserCom.ascx" TagName="CreateUserCom" TagPrefix="uc" %>
<html>
<head runat="server"><title>Create user</title></head>
<body>
<form id="form1" runat="server">
<uc:CreateUserCom ID="CreateUserCom1" runat="server" DefaultRoles="Users, Uploaders" />
</form>
</body>
</html>
