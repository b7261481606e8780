<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Login.ascx.cs" Inherits="CyleLio.uc.Login" %>
<asp:Label ID="Label1" runat="server" />
<asp:Login ID="Login1" runat="server" OnLoggedIn="Login1_LoggedIn" OnLoginError="Login1_LoginError">
    <LayoutTemplate>
        User name <asp:TextBox ID="UserName" runat="server" />
        Password <asp:TextBox ID="Password" runat="server" TextMode="Password" />
        <asp:Button ID="LoginButton" runat="server" CommandName="Login" Text="Login" />
        <input type="button" id="btnlogin" runat="server" value="login" />
        <asp:Button ID="CancelButton" runat="server" Text="Cancel" />
        <asp:Button ID="Button3" runat="server" Text="Powrót" OnClick="Button3_Click" />
        <input type="button" id="btnNext" runat="server" value="Next" />
        <asp:Button ID="Button1" runat="server" Text="Przypomnij hasło" Visible="false" OnClick="Button1_Click" />
        <asp:Literal ID="FailureText" runat="server" />
    </LayoutTemplate>
</asp:Login>
