namespace CyleLio.uc
{
    public partial class ep_Metadata
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl formmetadata;
        protected global::System.Web.UI.WebControls.TextBox DESCRIPTION;
        protected global::System.Web.UI.WebControls.TextBox PK;
        protected global::System.Web.UI.WebControls.TextBox FK;
        protected global::System.Web.UI.WebControls.TextBox COMMENT;
        protected global::System.Web.UI.WebControls.TextBox TAGS;
        protected global::System.Web.UI.WebControls.Label CREATED_BY;
        protected global::System.Web.UI.WebControls.Label CREATED_DATE;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Button Button5;
    }
}
