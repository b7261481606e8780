namespace CyleLio.uc
{
    public partial class ep_Xdoc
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
        protected global::Telerik.Web.UI.RadWindow UserWindow;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadSplitter uxRadSplitter;
        protected global::Telerik.Web.UI.RadPane uxEditorPane;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl myframe;
        protected global::Telerik.Web.UI.RadSplitBar RadSplitbar1;
        protected global::Telerik.Web.UI.RadPane uxImagesPane;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxImages;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editbuttons;
        protected global::System.Web.UI.WebControls.DataList DataList1;
    }
}
