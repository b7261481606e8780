<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="setup.aspx.cs" Inherits="CyleLio.ep_Setup" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Setup</title></head>
<body>
    <form id="form1" runat="server">
    <div id="SETUPTABLE" runat="server">
        Title 1 <asp:TextBox ID="title_1" runat="server" /> Colour <input type="text" id="t_color_1" runat="server" /><br />
        Title 3 <asp:TextBox ID="title_3" runat="server" /> Colour <input type="text" id="t_color_3" runat="server" /><br />
        Theme file <asp:FileUpload ID="FileUploadControl" runat="server" />
        <asp:Button ID="UploadButton" runat="server" Text="Upload" OnClick="UploadButton_Click" />
        <asp:CheckBox ID="show_logo" runat="server" Text="Show logo" />
        <asp:Label ID="StatusLabel" runat="server" /><br />
        Default storage <asp:TextBox ID="default_storage" runat="server" />
        Application path <asp:TextBox ID="applicationPath" runat="server" />
        Site URL <asp:TextBox ID="siteURL" runat="server" /><br />
        Mail sender <asp:TextBox ID="smtpUser" runat="server" />
        Mail server <asp:TextBox ID="hostName" runat="server" />
        Mail user <asp:TextBox ID="userName" runat="server" />
        Mail password <asp:TextBox ID="userPassword" runat="server" /><br />
        SMS user <asp:TextBox ID="smsUser" runat="server" />
        SMS password <asp:TextBox ID="smsPassword" runat="server" />
        SMS API id <asp:TextBox ID="smsApi_Id" runat="server" />
        SMS base URL <asp:TextBox ID="smsBaseURL" runat="server" /><br />
        <asp:Label ID="Label1" runat="server" />
        <%-- Page_Load empties the button's text: its caption stands beside it --%>
        Save settings <asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
    </div>
    </form>
</body>
</html>
