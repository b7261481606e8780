<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Metadata.aspx.cs" Inherits="CyleLio.uc.ep_Metadata" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ep_Metadata</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="formmetadata" runat="server">
            <table>
                <tr><td>Description</td><td><asp:TextBox ID="DESCRIPTION" runat="server" TextMode="MultiLine" /></td></tr>
                <tr><td>Comment</td><td><asp:TextBox ID="COMMENT" runat="server" TextMode="MultiLine" /></td></tr>
                <tr><td>Tags</td><td><asp:TextBox ID="TAGS" runat="server" /></td></tr>
                <tr><td>Created by</td><td><asp:Label ID="CREATED_BY" runat="server" /></td></tr>
                <tr><td>Created</td><td><asp:Label ID="CREATED_DATE" runat="server" /></td></tr>
            </table>
            <asp:TextBox ID="PK" runat="server" style="display:none" />
            <asp:TextBox ID="FK" runat="server" style="display:none" />
            <asp:Button ID="Button5" runat="server" Text="Save" OnClick="Button5_Click" />
            <asp:Label ID="Label1" runat="server" />
        </div>
    </form>
</body>
</html>
