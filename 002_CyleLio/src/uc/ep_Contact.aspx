<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Contact.aspx.cs" Inherits="CyleLio.uc.ep_Contact" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ep_Contact</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <div id="formuser" runat="server">
            <table>
                <tr id="tr_fname" runat="server">
                    <td>First name</td>
                    <td><asp:TextBox ID="FRMUSR5" runat="server" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="FRMUSR5" ErrorMessage="*" /></td>
                </tr>
                <tr id="tr_lname" runat="server">
                    <td>Last name</td>
                    <td><asp:TextBox ID="FRMUSR6" runat="server" /></td>
                </tr>
                <tr>
                    <td id="td_name" runat="server">First name</td>
                    <td><asp:TextBox ID="FRMUSR1" runat="server" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="FRMUSR1" ErrorMessage="*" /></td>
                </tr>
                <tr>
                    <td>E-mail</td>
                    <td><asp:TextBox ID="FRMUSR2" runat="server" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="FRMUSR2" ErrorMessage="*" />
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="FRMUSR2" ErrorMessage="*"
                            ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" /></td>
                </tr>
                <tr id="tr_type" runat="server">
                    <td>Type</td>
                    <td><asp:RadioButtonList ID="FRMUSR7" runat="server">
                            <asp:ListItem Value="0" Selected="True">User</asp:ListItem>
                            <asp:ListItem Value="1">Administrator</asp:ListItem>
                        </asp:RadioButtonList></td>
                </tr>
                <tr id="tr_status" runat="server">
                    <td>Active</td>
                    <td><asp:CheckBox ID="FRMUSR8" runat="server" Checked="true" /></td>
                </tr>
                <tr id="tr_space" runat="server">
                    <td>Space (MB)</td>
                    <td><telerik:RadNumericTextBox ID="FRMUSR9" runat="server" /></td>
                </tr>
                <tr id="tr_mobile" runat="server">
                    <td>Mobile</td>
                    <td><asp:TextBox ID="FRMUSR4" runat="server" /></td>
                </tr>
                <tr>
                    <td>Note</td>
                    <td><asp:TextBox ID="FRMUSR3" runat="server" /></td>
                </tr>
            </table>
            <asp:Button ID="Button1" runat="server" Text="Save" />
            <asp:Button ID="Button2" runat="server" Text="Clear" CausesValidation="false" OnClick="Button2_Click" />
            <asp:Label ID="Label1" runat="server" />
        </div>
    </form>
</body>
</html>
