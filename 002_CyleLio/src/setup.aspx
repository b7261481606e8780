<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="setup.aspx.cs" Inherits="CyleLio.ep_Setup" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Setup</title></head>
<body>
    <form id="form1" runat="server">
    <div id="SETUPTABLE" runat="server">
        <asp:TextBox ID="title_1" runat="server" /> <input type="text" id="t_color_1" runat="server" /><br />
        <asp:TextBox ID="title_3" runat="server" /> <input type="text" id="t_color_3" runat="server" /><br />
        <asp:FileUpload ID="FileUploadControl" runat="server" />
        <asp:Button ID="UploadButton" runat="server" Text="Upload" OnClick="UploadButton_Click" />
        <asp:CheckBox ID="show_logo" runat="server" />
        <asp:Label ID="StatusLabel" runat="server" /><br />
        <asp:TextBox ID="default_storage" runat="server" />
        <asp:TextBox ID="applicationPath" runat="server" />
        <asp:TextBox ID="siteURL" runat="server" /><br />
        <asp:TextBox ID="smtpUser" runat="server" />
        <asp:TextBox ID="hostName" runat="server" />
        <asp:TextBox ID="userName" runat="server" />
        <asp:TextBox ID="userPassword" runat="server" /><br />
        <asp:TextBox ID="smsUser" runat="server" />
        <asp:TextBox ID="smsPassword" runat="server" />
        <asp:TextBox ID="smsApi_Id" runat="server" />
        <asp:TextBox ID="smsBaseURL" runat="server" /><br />
        <asp:Label ID="Label1" runat="server" />
        <asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
    </div>
    </form>
</body>
</html>
