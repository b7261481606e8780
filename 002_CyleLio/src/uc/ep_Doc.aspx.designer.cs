namespace CyleLio.uc
{
    public partial class ep_Doc
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
