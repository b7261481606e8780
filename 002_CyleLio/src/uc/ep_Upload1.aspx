<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ep_Upload1.aspx.cs" Inherits="CyleLio.uc.ep_Upload1" %>
<%@ Register Src="upload.ascx" TagName="upload" TagPrefix="uc" %>
<html>
<head runat="server">
<title>Upload</title>
<script type="text/javascript">
function refreshList() { window.parent.location.href = window.parent.location.href; }
function closeUpload() { if (window.parent != window) window.parent.location.href = window.parent.location.href; else window.close(); }
</script>
</head>
<body>
<form id="form1" runat="server">
<uc:upload ID="Upload1" runat="server" />
</form>
</body>
</html>
