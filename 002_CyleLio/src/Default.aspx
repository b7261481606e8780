<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="uc/root.Default.aspx.cs" Inherits="CyleLio.uc.Default" %>
<%@ Register Src="~/uc/ep_Tree.ascx" TagName="ep_Tree" TagPrefix="uc" %>
<%@ Register Src="~/uc/ep_Users.ascx" TagName="ep_Users" TagPrefix="uc" %>
<%@ Register Src="~/uc/Login.ascx" TagName="Login" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>CyleLio</title>
    <style type="text/css">.ashow { display: block; } .ahide { display: none; }</style>
</head>
<body>
    <form id="form1" runat="server">
    <telerik:RadScriptManager ID="DocScriptManager" runat="server" EnablePageMethods="true" />
    <telerik:RadWindowManager ID="PresWin" runat="server">
        <telerik:RadWindow ID="RegWindow" runat="server" />
        <telerik:RadWindow ID="InvWindow" runat="server" />
        <telerik:RadWindow ID="FormProcess" runat="server" />
        <telerik:RadWindow ID="UploadWindow" runat="server" />
        <telerik:RadWindow ID="ImageWindow" runat="server" />
        <telerik:RadWindow ID="DZWindow" runat="server" />
        <telerik:RadWindow ID="EditWindow" runat="server" />
        <telerik:RadWindow ID="PermWindow" runat="server" />
        <telerik:RadWindow ID="BuyWindow" runat="server" />
        <telerik:RadWindow ID="MetaWindow" runat="server" />
        <telerik:RadWindow ID="UserWindow" runat="server" />
    </telerik:RadWindowManager>
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <asp:SqlDataSource ID="SqlDataSource3" runat="server" />
    <div>
        <asp:Label ID="title_1" runat="server" Text="CyleLio" />
        <asp:Image ID="Default_Logo" runat="server" AlternateText="CyleLio" />
        <a id="Default_Help" runat="server" href="ep_Tutorial.aspx" visible="false"><asp:Literal ID="Default_Tutorials1" runat="server" Text="Tutorials" /></a>
        <a id="Default_Account" runat="server" href="ep_Users1.aspx" disabled="disabled"><asp:Literal ID="Default_My_Account" runat="server" Text="My account" /></a>
        <a id="Default_Invitations" runat="server" href="uc/ep_Invit.aspx" disabled="disabled"><asp:Literal ID="Default_Invitation" runat="server" Text="Invitations" /></a>
        <asp:LoginStatus ID="Default_Login" runat="server" Visible="false" OnLoggedOut="LoginStatus1_LoggedOut" OnLoggingOut="Default_Login_LoggingOut" />
        <asp:LoginName ID="Default_UserName" runat="server" />
        <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="1" OnClick="ImageButton1_Click" />
        <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="2" OnClick="ImageButton2_Click" />
        <asp:Label ID="title_3" runat="server" Text="Documents" />
    </div>
    <div>
        <input type="checkbox" id="cbpreview" runat="server" visible="false" />
        <asp:Label ID="Label1" runat="server" Text="Preview" Visible="false" />
        <uc:ep_Tree ID="DocTree" runat="server" Visible="false" />
        <div id="setupcontainer" runat="server" visible="false">
            <a id="Default_Setup" runat="server" href="setup.aspx" disabled="disabled"><asp:Literal ID="Default_Setup1" runat="server" Text="Setup" /></a>
            <asp:Button ID="Default_License" runat="server" Text="Renew license" OnClick="Button1_Click" />
            <div id="rlic" runat="server" visible="false"><iframe id="rfrlic" runat="server" src="ep_License.aspx?w=new"></iframe></div>
        </div>
        <uc:ep_Tree ID="DocTreePublic" runat="server" Visible="false" />
    </div>
    <div id="left_welcome" runat="server">
        <asp:Literal ID="Default_Features1" runat="server" /><asp:Literal ID="Default_Features2" runat="server" /><asp:Literal ID="Default_Features3" runat="server" />
        <asp:Literal ID="Default_Features4" runat="server" /><asp:Literal ID="Default_Features5" runat="server" /><asp:Literal ID="Default_Features6" runat="server" />
        <asp:Image ID="Default_Download1" runat="server" AlternateText="Download" />
    </div>
    <asp:MultiView ID="MV" runat="server" ActiveViewIndex="0">
        <asp:View ID="V1" runat="server">
            <div id="lic" runat="server"><iframe id="frlic" runat="server" class="ahide" src="ep_License.aspx?w=ex"></iframe></div>
            <uc:Login ID="DocLogi" runat="server" />
        </asp:View>
        <asp:View ID="V3" runat="server">
            <asp:Button ID="Default_Private" runat="server" Text="Private" Enabled="false" OnClick="Default_Private_Click" />
            <asp:Button ID="Default_Public" runat="server" Text="Public" Enabled="false" OnClick="Default_Public_Click" />
            <uc:ep_Users ID="DocCon" runat="server" />
            <uc:ep_Users ID="DocConPublic" runat="server" Visible="false" />
        </asp:View>
        <asp:View ID="V2" runat="server" />
        <asp:View ID="V4" runat="server" />
    </asp:MultiView>
    <div id="promo" runat="server">
        <asp:Literal ID="Default_Screenshots" runat="server" /><asp:Literal ID="Default_Tutorials2" runat="server" />
        <asp:Image ID="Image2" runat="server" />
        <a id="A3" runat="server"><asp:Literal ID="Default_Download2" runat="server" /></a>
        <asp:Literal ID="Default_Download_Literal" runat="server" /><asp:Literal ID="Default_Buy_Online" runat="server" />
        <asp:Literal ID="Default_Buy" runat="server" /><asp:Literal ID="Default_Contacts" runat="server" />
        <asp:Image ID="Image3" runat="server" />
    </div>
    <div id="legal" runat="server"><a id="priv" runat="server">Privacy</a> <a id="term" runat="server">Terms</a></div>
    </form>
    <script type="text/javascript">setInterval(function () { EpxVar.refrSession(function () { }); }, 300000);</script>
</body>
</html>
