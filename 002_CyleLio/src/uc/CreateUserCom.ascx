<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="CreateUserCom.ascx.cs" Inherits="CyleLio.uc.CreateUserCom" %>
<ajaxToolkit:ToolkitScriptManager ID="ToolkitScriptManager1" runat="server" />
<asp:CreateUserWizard ID="CreateUserWizard1" runat="server" MembershipProvider="CustomMembershipProvider">
    <WizardSteps>
        <asp:CreateUserWizardStep ID="CreateUserWizardStep1" runat="server">
            <ContentTemplate>
                User name <asp:TextBox ID="UserName" runat="server" /><br />
                Password <asp:TextBox ID="Password" runat="server" TextMode="Password" /><br />
                E-mail <asp:TextBox ID="Email" runat="server" /><br />
                First name <asp:TextBox ID="FirstName" runat="server" /><br />
                Last name <asp:TextBox ID="LastName" runat="server" /><br />
                <asp:CheckBox ID="chkDemoMode" runat="server" Text="Demo" /><br />
                Activation code <asp:TextBox ID="activation_text" runat="server" /><br />
                <asp:Literal ID="ErrorMessage" runat="server" />
            </ContentTemplate>
        </asp:CreateUserWizardStep>
        <asp:CompleteWizardStep ID="CompleteWizardStep1" runat="server" />
    </WizardSteps>
</asp:CreateUserWizard>
<ajaxToolkit:NoBot ID="NoBot1" runat="server" />
