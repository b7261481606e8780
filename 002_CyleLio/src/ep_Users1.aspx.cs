using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Web.UI;
using Telerik.Web;
using Telerik.Web.UI.Calendar;
using Microsoft.Win32;


using AjaxPro;
using CyleLio.uc;


namespace CyleLio
{
    [AjaxPro.AjaxNamespaceAttribute("ep_Users1")]
    public class ep_Users1 : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected System.Web.UI.WebControls.Button Default_Private;
        protected System.Web.UI.WebControls.Button Default_Public;
        /// <summary>
        /// Two instances of the same user control; the click handlers keep exactly one of them
        /// visible at a time.
        /// </summary>
        protected ep_Users DocCon;
        protected ep_Users DocConPublic;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Registration runs on every load, postbacks included, so the AjaxPro client proxy for
            // this page is emitted each time.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(ep_Users1));

            // FindControl returns null when DocCon holds no child with this ID, so both IDs must
            // exist or the Visible assignment throws.
            DocCon.FindControl("HiddenControl1").Visible = false;
            DocCon.FindControl("HiddenControl2").Visible = false;
        }
        /// <summary>
        /// Shows the public instance and hides the private one, then puts focus on the clicked
        /// button.
        /// </summary>
        protected void Default_Public_Click(object sender, EventArgs e)
        {
            DocConPublic.Visible = true;
            DocCon.Visible = false;
            Default_Public.Focus();
        }
        protected void Default_Private_Click(object sender, EventArgs e)
        {
            DocConPublic.Visible = false;
            DocCon.Visible = true;
            Default_Private.Focus();
        }
    }
}
