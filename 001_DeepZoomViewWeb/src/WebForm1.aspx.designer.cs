namespace DeepZoomView.Web {
    public partial class WebForm1 {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.SilverlightControls.Silverlight Xaml1;
    }
}
