<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DZ.ascx.cs" Inherits="CyleLio.uc.DZ" %>
<%@ Register Assembly="System.Web.Silverlight" Namespace="System.Web.UI.SilverlightControls" TagPrefix="asp" %>
<telerik:RadCodeBlock ID="rcb1" runat="server"></telerik:RadCodeBlock>
Document <asp:TextBox ID="TextBoxDZ" runat="server" />
Image <asp:TextBox ID="TextBoxDZV" runat="server" />
<asp:Button ID="ButtonDZ" runat="server" Text="Deep Zoom" OnClick="ButtonDZ_Click" />
<asp:Silverlight ID="Xaml1" runat="server" Width="800px" Height="600px" />
