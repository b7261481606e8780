/*
 * Holds the ep_Users constructor and a click handler that switches the control between the
 * Tree_User tree and the invit_options panel, leaving exactly one of the two visible after each
 * click.
 */
using System;
using System.Web.UI;
using System.Data.Common;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using AjaxPro;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using FirebirdSql.Data.FirebirdClient;

namespace CyleLio.uc
{
    public partial class ep_Users : System.Web.UI.UserControl
    {
        protected void Button1_Click1(object sender, EventArgs e)
        {
            if (!Tree_User.Visible) { Tree_User.Visible = true; invit_options.Visible = false; }
            else { Tree_User.Visible = false; invit_options.Visible = true; }
        }

        public ep_Users()
        {
        }
    }
}
