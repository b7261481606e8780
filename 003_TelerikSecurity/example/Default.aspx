<%@ Page Language="C#" AutoEventWireup="false" CodeBehind="Default.aspx.cs" Inherits="Telerik.Security.Example.DefaultPage" %>
<%@ Register Assembly="Telerik.Security" Namespace="Telerik.Security.WebControls" TagPrefix="sec" %>
<%@ Register Assembly="Telerik.Framework" Namespace="Telerik.Cms.Web.UI" TagPrefix="host" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Telerik.Security example</title></head>
<body>
<form id="form1" runat="server">
  <h2>Users and roles</h2>
  <p>
    User <asp:TextBox ID="userName" runat="server" /> Password <asp:TextBox ID="password" runat="server" />
    E-mail <asp:TextBox ID="email" runat="server" /> Role <asp:TextBox ID="roleName" runat="server" />
    First name <asp:TextBox ID="firstName" runat="server" /><br />
    <asp:Button ID="createUser" runat="server" Text="Create user" CommandName="CreateUser" OnCommand="Manage_Command" />
    <asp:Button ID="validateUser" runat="server" Text="Validate" CommandName="Validate" OnCommand="Manage_Command" />
    <asp:Button ID="deleteUser" runat="server" Text="Delete user" CommandName="DeleteUser" OnCommand="Manage_Command" />
    <asp:Button ID="addToRole" runat="server" Text="Add to role" CommandName="AddToRole" OnCommand="Manage_Command" />
    <asp:Button ID="removeFromRole" runat="server" Text="Remove from role" CommandName="RemoveFromRole" OnCommand="Manage_Command" />
    <asp:Button ID="deleteRole" runat="server" Text="Delete role" CommandName="DeleteRole" OnCommand="Manage_Command" />
    <asp:Button ID="directory" runat="server" Text="Directory roles" CommandName="Directory" OnCommand="Manage_Command" />
    <asp:Button ID="directoryProfile" runat="server" Text="Directory profile" CommandName="DirectoryProfile" OnCommand="Manage_Command" />
  </p>
  <sec:UsersCommands ID="users" runat="server" OnSpecialCommand="Users_SpecialCommand" OnProviderChanged="Users_ProviderChanged">
    <LayoutTemplate>
      <asp:DropDownList ID="ProvidersList" runat="server" AutoPostBack="true" />
      <asp:LinkButton ID="cmdAllUsers" runat="server" CommandName="AllUsers" Text="All users" />
      <asp:LinkButton ID="cmdManageRoles" runat="server" CommandName="ManageRoles" Text="Manage roles" />
      <host:AlphabetLinks ID="alphabet" runat="server" />
      <asp:Repeater ID="rolesRepeater" runat="server" />
      New role <asp:TextBox ID="RoleName" runat="server" />
      <asp:Button ID="cmdCreateRole" runat="server" CommandName="CreateRole" Text="Create role" />
    </LayoutTemplate>
  </sec:UsersCommands>
  <p>Users by letter: <sec:UsersCommands ID="letters" runat="server" OnSpecialCommand="Users_SpecialCommand">
    <LayoutTemplate><host:AlphabetLinks ID="alphabet" runat="server" /></LayoutTemplate>
  </sec:UsersCommands></p>
  <pre><asp:Label ID="result" runat="server" /></pre>
  <h2>Profile</h2>
  <sec:ManageProfile ID="profile" runat="server" OnProfileSaved="Profile_Saved" />
  <h2>Permissions on the pages</h2>
  <sec:PermissionSet ID="permissions" runat="server" OnUpdated="Permissions_Updated" />
  <h2>Permissions on the services</h2>
  <sec:ServicesPermissionSet ID="services" runat="server" OnUpdated="Permissions_Updated" />
</form>
</body>
</html>
