<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ep_Tree.ascx.cs" Inherits="CyleLio.uc.ep_Tree" %>
<telerik:RadCodeBlock ID="rcb2" runat="server">
<script type="text/javascript">
function loadViewer(det, inNewTab) {
    var tab = document.getElementById(inNewTab ? 'newInfoTab' : 'infoTab');
    tab.innerHTML = '';
    tab.appendChild(document.createTextNode(det));
}
</script>
</telerik:RadCodeBlock>
<div id="treemenu" runat="server">
    Search <asp:TextBox ID="SearchBox" runat="server" />
    <asp:ImageButton ID="SearchButton" runat="server" AlternateText="Search" OnClick="SearchButton_Click" />
    <asp:Button ID="Button1" runat="server" Text="Options" OnClick="Button1_Click" />
    <asp:CheckBoxList ID="CBOpt" runat="server" Visible="false">
        <asp:ListItem Value="1" Text="All types" />
    </asp:CheckBoxList>
    <div id="hideadmin" runat="server">
        <asp:Button ID="Tree_Refresh" runat="server" Text="Refresh" OnClick="Tree_Doc_Refresh" />
        <asp:Button ID="Tree_Folder" runat="server" Text="New folder" OnClick="Tree_Doc_Folder_Click" />
        <asp:Button ID="Tree_Delete" runat="server" Text="Delete" OnClick="Tree_Delete_Click" />
    </div>
</div>
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <telerik:RadTreeView ID="Tree_Doc" runat="server" CheckBoxes="true" OnNodeDataBound="Tree_Doc_NodeBound" />
        <telerik:RadGrid ID="Tree_Grid" runat="server" Visible="false" OnItemDataBound="Tree_Grid_ItemDataBound"
            OnSelectedIndexChanged="Tree_Grid_SelectedIndexChanged" OnPreRender="Tree_Grid_PreRender">
            <MasterTableView>
                <Columns>
                    <telerik:GridButtonColumn UniqueName="OpenEnabled" HeaderText="" ImageUrl="~/images/files/unknown.gif" CommandName="Select" Text="Open" />
                    <telerik:GridBoundColumn DataField="NAZIV" HeaderText="Name" />
                    <telerik:GridBoundColumn DataField="MODIFIED" HeaderText="Modified" />
                    <telerik:GridBoundColumn DataField="TREE_DOX_ID" HeaderText="ID" Visible="false" />
                    <telerik:GridBoundColumn DataField="det" UniqueName="det" HeaderText="det" Visible="false" />
                    <telerik:GridBoundColumn DataField="created_by" HeaderText="Owner" Visible="false" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </ContentTemplate>
</asp:UpdatePanel>
<asp:UpdateProgress ID="PageUpdateProgress" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
    <ProgressTemplate>...</ProgressTemplate>
</asp:UpdateProgress>
<div id="newInfoTab" style="z-index:2"></div>
<div id="infoTab" style="z-index:1"></div>
<telerik:RadTreeViewContextMenu ID="DocumentCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="DocumentCMPublic" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="PictureCM" runat="server"><Items><telerik:RadMenuItem Text="View" Value="getImages" /><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="PictureCMPublic" runat="server"><Items><telerik:RadMenuItem Text="View" Value="getImages" /><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="AdobeCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="AdobeCMPublic" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="WordCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="WordCMPublic" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="ExcelCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="ExcelCMPublic" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="FileCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Copy" Value="copyObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="FileCMPublic" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="VideoCM" runat="server"><Items><telerik:RadMenuItem Text="Download" Value="download" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Delete" Value="deleteObject" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="FolderCM" runat="server"><Items><telerik:RadMenuItem Text="New folder" Value="createSubFolder" /><telerik:RadMenuItem Text="Rename" Value="renameObject" /><telerik:RadMenuItem Text="Private/Public" Value="makePrivatePublic" /><telerik:RadMenuItem Text="Delete" Value="deleteFolder" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="CanCM" runat="server"><Items><telerik:RadMenuItem Text="Empty" Value="emptyCan" /></Items></telerik:RadTreeViewContextMenu>
<telerik:RadTreeViewContextMenu ID="FolderCMPublic" runat="server"><Items><telerik:RadMenuItem Text="New folder" Value="createFolder" /></Items></telerik:RadTreeViewContextMenu>
<asp:TextBox ID="P_PK" runat="server" />
<asp:TextBox ID="username" runat="server" />
<asp:Button ID="ButDown" runat="server" Text="Download" OnClick="ButDown_Click" />
<asp:Button ID="ButDelete" runat="server" Text="Delete" OnClick="Tree_Delete_Click" />
<asp:HiddenField ID="hfSearchChanged" runat="server" />
