namespace CyleLio.uc
{
    public partial class DZ
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcb1;
        protected global::System.Web.UI.SilverlightControls.Silverlight Xaml1;
        protected global::System.Web.UI.WebControls.TextBox TextBoxDZ;
        protected global::System.Web.UI.WebControls.TextBox TextBoxDZV;
        protected global::System.Web.UI.WebControls.Button ButtonDZ;
    }
}
