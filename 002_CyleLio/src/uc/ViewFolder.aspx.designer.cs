namespace CyleLio.uc
{
    public partial class ViewFolder
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText username;
        protected global::System.Web.UI.WebControls.TextBox videourl;
        protected global::System.Web.UI.WebControls.TextBox P_PK;
        protected global::System.Web.UI.WebControls.TextBox ediid;
        protected global::System.Web.UI.WebControls.TextBox ediuser;
        protected global::System.Web.UI.WebControls.TextBox ediinv;
        protected global::System.Web.UI.WebControls.Button DocDoc_Button1;
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::Telerik.Web.UI.RadWindowManager PresWin;
        protected global::Telerik.Web.UI.RadWindow FormProcess;
        protected global::Telerik.Web.UI.RadWindow UploadWindow;
        protected global::Telerik.Web.UI.RadWindow DZWindow;
        protected global::Telerik.Web.UI.RadWindow EditWindow;
        protected global::Telerik.Web.UI.RadWindow MetaWindow;
        protected global::Telerik.Web.UI.RadWindow UserWindow;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadDock RadDock1;
        protected ep_Tree DocTree;
        protected global::Telerik.Web.UI.RadDock RadDock2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxImages;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editbuttons;
        protected global::System.Web.UI.WebControls.DataList DataList1;
    }
}
