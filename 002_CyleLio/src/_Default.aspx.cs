/*
 * Sends every request elsewhere: an id with a non-empty filesearch goes to the download page for
 * that id, and anything else goes to the desktop or mobile page based on the User-Agent.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace CyleLio
{
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                if (Request.QueryString["filesearch"] != null && Request.QueryString["filesearch"].ToString() != "")
                {
                    // Redirect ends the response here, so the device check below is skipped.
                    Response.Redirect("~/Download.aspx?id=" + Request.QueryString["id"].ToString());
                }
            }

            string[] search = Request.Headers.GetValues("User-Agent");
            // A missing User-Agent counts as desktop.
            bool mobile = search != null && search[0].Contains("Mobile");

            if (mobile == false)
            {
                Response.Redirect("~/Infoshare.aspx");
            }
            else
            {
                Response.Redirect("~/MobilePage.aspx");
            }
        }
    }
}
