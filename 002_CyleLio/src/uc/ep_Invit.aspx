<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Invit.aspx.cs" Inherits="CyleLio.uc.ep_Invit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ep_Invit</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="DocScriptManager" runat="server" />
        <telerik:RadWindowManager ID="PresWin" runat="server">
            <telerik:RadWindow ID="EditWindow" runat="server" />
        </telerik:RadWindowManager>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:prirotec_plik %>" ProviderName="MySqlConnector" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:prirotec_plik %>" ProviderName="MySqlConnector">
            <SelectParameters><asp:Parameter Name="InvitID" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="SqlDataSource4" runat="server" ConnectionString="<%$ ConnectionStrings:prirotec_plik %>" ProviderName="MySqlConnector"
            SelectCommand="SELECT * FROM prirotec_plik.P_Invit WHERE SCENE_UID=@dId AND USER_ID=@InvitId">
            <SelectParameters><asp:QueryStringParameter Name="dId" QueryStringField="dId" /><asp:SessionParameter Name="InvitId" SessionField="InvitId" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:ImageButton ID="Default_Refresh" runat="server" AlternateText="Refresh" OnClick="Button32_Click" />
        <asp:Button ID="Button7" runat="server" Text="My invitations" CssClass="TabSelected" OnClick="Button7_Click" />
        <asp:Button ID="Button8" runat="server" Text="Invited" CssClass="TabButton" OnClick="Button8_Click" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource2" DataKeyNames="ID" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand" OnPageIndexChanged="GridView1_PageIndexChanged" OnRowDeleted="GridView1_RowDeleted">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="ID" />
                <asp:BoundField DataField="SCENE_UID" HeaderText="Scene" />
                <asp:TemplateField HeaderText="Users">
                    <ItemTemplate>
                        <asp:GridView ID="gvUsers" runat="server" AutoGenerateColumns="false" OnRowCommand="gvUsers_RowDeleting">
                            <Columns>
                                <asp:BoundField DataField="USER_ID" HeaderText="User" />
                                <asp:TemplateField>
                                    <ItemTemplate>
                                        <asp:ImageButton ID="imgDelete" runat="server" AlternateText="Delete" CommandName="DeleteUser" CommandArgument='<%# Eval("IID") %>' />
                                    </ItemTemplate>
                                </asp:TemplateField>
                            </Columns>
                        </asp:GridView>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="imgEdit" runat="server" AlternateText="Delete invitation" CommandName="DeleteInvit" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource4" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="GridView2_RowDataBound" OnPageIndexChanged="GridView2_PageIndexChanged">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="ID" />
                <asp:BoundField DataField="SCENE_UID" HeaderText="Scene" />
                <asp:TemplateField HeaderText="Users">
                    <ItemTemplate>
                        <asp:GridView ID="gvUsers" runat="server" AutoGenerateColumns="false">
                            <Columns>
                                <asp:BoundField DataField="USER_ID" HeaderText="User" />
                            </Columns>
                        </asp:GridView>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
