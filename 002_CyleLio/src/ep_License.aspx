<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_License.aspx.cs" Inherits="CyleLio.ep_License" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>License</title></head>
<body>
    <form id="form1" runat="server">
    <div id="SETUPTABLE" runat="server">
        <asp:Label ID="Label1" runat="server" /><br />
        Registration code <asp:TextBox ID="reg_code" runat="server" TextMode="MultiLine" /><br />
        <asp:Label ID="Label2" runat="server" /><br />
        <asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
        <asp:Button ID="Button2" runat="server" Text="Renew" OnClick="Button2_Click" />
    </div>
    </form>
</body>
</html>
