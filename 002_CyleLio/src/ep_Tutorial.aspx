<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Tutorial.aspx.cs" Inherits="CyleLio.uc.ep_Tutorial" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Tutorial</title></head>
<body>
    <form id="form1" runat="server">
    <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
    <telerik:RadPanelBar ID="RadPanelBar1" runat="server" OnItemClick="RadPanelBar1_ItemClick">
        <Items>
            <telerik:RadPanelItem Text="Tutorial 1" />
            <telerik:RadPanelItem Text="Tutorial 2" />
            <telerik:RadPanelItem Text="Tutorial 3" />
        </Items>
    </telerik:RadPanelBar>
    <iframe id="tutframe" runat="server"></iframe>
    </form>
</body>
</html>
