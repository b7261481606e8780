<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ep_Users.ascx.cs" Inherits="CyleLio.uc.ep_Users" %>
<telerik:RadCodeBlock ID="RCBUsers" runat="server"></telerik:RadCodeBlock>
<asp:TextBox ID="UserName" runat="server" />
<asp:TextBox ID="Password" runat="server" />
<div id="hideadmin" runat="server">
    <asp:Button ID="Users_Refresh" runat="server" Text="Refresh" OnClick="Button13_Click" />
    <asp:Button ID="Users_Folder" runat="server" Text="Folder" OnClick="Users_Folder_Click" />
    <asp:Button ID="Button1" runat="server" Text="Options" OnClick="Button1_Click1" />
</div>
<div id="hidepermission" runat="server">
    <asp:ImageButton ID="Users_permission" runat="server" AlternateText="Save permissions" OnClick="Users_permission_Click" />
</div>
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <telerik:RadTreeView ID="Tree_User" runat="server" CheckBoxes="true" OnNodeDataBound="Tree_User_NodeBound" OnNodeClick="Tree_User_NodeClick" />
        <div id="invit_options" runat="server" visible="false">
            Download limit <telerik:RadNumericTextBox ID="DOWNLOAD_LIMIT" runat="server" />
            Expires <telerik:RadDatePicker ID="EXPIRATION_DATE" runat="server" />
            <asp:Button ID="Button2" runat="server" Text="OK" />
        </div>
    </ContentTemplate>
</asp:UpdatePanel>
<asp:UpdateProgress ID="PageUpdateProgress" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
    <ProgressTemplate>...</ProgressTemplate>
</asp:UpdateProgress>
<div id="HiddenControl1" runat="server">
    <asp:CheckBox ID="CB_SEND_MAIL" runat="server" Text="Mail" />
    <asp:CheckBox ID="CB_SEND_SMS" runat="server" Text="SMS" />
    <asp:CheckBox ID="CB_CHAT_SMS" runat="server" Text="Chat SMS" />
    <asp:CheckBox ID="CBSSL" runat="server" Text="SSL" />
    Message <asp:TextBox ID="TextBox6" runat="server" />
    <asp:Button ID="Users_Send" runat="server" Text="Send" />
</div>
<div id="HiddenControl2" runat="server">
    <asp:Label ID="Label1" runat="server" />
    <telerik:RadToolTip ID="RadToolTip3" runat="server" />
</div>
<telerik:RadTreeViewContextMenu ID="FolderCMU" runat="server"><Items><telerik:RadMenuItem Text="New group" Value="createGroup" /><telerik:RadMenuItem Text="New subgroup" Value="createSubGroup" /><telerik:RadMenuItem Text="Rename" Value="renameContact" /><telerik:RadMenuItem Text="Delete" Value="deleteGroup" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="UserCMU" runat="server"><Items><telerik:RadMenuItem Text="Edit" Value="getUser" /><telerik:RadMenuItem Text="Share" Value="setShare" /><telerik:RadMenuItem Text="Permission" Value="setPermission" /><telerik:RadMenuItem Text="Rename" Value="renameContact" /><telerik:RadMenuItem Text="Delete" Value="deleteContact" /></Items></telerik:RadTreeViewContextMenu>
<%-- a naming container of its own: "username" and the TextBox "UserName" clash in one (FindControl ignores case) --%>
<asp:Wizard ID="Fields" runat="server" DisplaySideBar="false">
    <StartNavigationTemplate></StartNavigationTemplate>
    <FinishNavigationTemplate></FinishNavigationTemplate>
    <WizardSteps>
        <asp:WizardStep runat="server">
            <input type="text" id="username" runat="server" />
            <input type="text" id="doc_node" runat="server" />
            <input type="text" id="inv_id" runat="server" />
        </asp:WizardStep>
    </WizardSteps>
</asp:Wizard>
