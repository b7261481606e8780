<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="upload.ascx.cs" Inherits="CyleLio.uc.ep_Upload" %>
<telerik:RadProgressManager ID="RadProgressManager1" runat="server" />
<div id="up_block" runat="server" visible="false">
    <asp:Label ID="Label1" runat="server" />
</div>
<div id="ep_upload" runat="server">
    File <telerik:RadUpload ID="RadUpload1" runat="server" />
    Name <input type="text" name="<%= RadUpload1.UniqueID %>$naziv0" />
    Description <input type="text" name="<%= RadUpload1.UniqueID %>$up_desc0" />
    <input type="checkbox" name="<%= RadUpload1.UniqueID %>$unzip0" value="1" /> Unzip
    Folder <input type="text" name="<%= RadUpload1.UniqueID %>$folder0" />
    Subfolder <input type="text" name="<%= RadUpload1.UniqueID %>$subfolder0" />
    <asp:Button ID="Button2" runat="server" Text="Upload" OnClick="Button2_Click" />
    <telerik:RadProgressArea ID="RadProgressArea1" runat="server" />
</div>
<asp:TextBox ID="TextBox8" runat="server" />
<asp:TextBox ID="TextBox9" runat="server" />
<asp:Label ID="Label2" runat="server" />
