/*
 * Sets up a chat page from query string and session state. Page_Load turns off caching, then, when
 * invid is given, fills the invid, user and chmode inputs, using EpxDB for missing names and
 * comparing them with the session's isLog, crPlayer and userType values to pick the mode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CyleLio.uc
{
    public class ep_ChatR : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HtmlInputText invid;
        protected HtmlInputText user;
        protected HtmlInputText chmode;

        protected void Page_Load(object sender, EventArgs e)
        {

            String strReturn = "";
            // These calls mark the response expired and uncacheable, so each load rebuilds the
            // inputs from current session state.
            HttpContext.Current.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            HttpContext.Current.Response.Cache.SetValidUntilExpires(false);
            HttpContext.Current.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            HttpContext.Current.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            HttpContext.Current.Response.Cache.SetNoStore();

            if (Request.QueryString["invid"] != null)
            {
                invid.Value = Request.QueryString["invid"].ToString();
                user.Value = Request.QueryString["user"] ?? "";

                EpxDB objDb;
                objDb = new EpxDB();

                // With no user parameter, the user falls back to what getMainUser returns for this
                // invid.
                if (user.Value == "")
                {
                    user.Value = objDb.getMainUser(invid.Value);
                }

                String strUser = objDb.getUserName(user.Value, invid.Value);

                if (Session["isLog"] == null)
                    Response.Redirect("Login.aspx");

                // Example: isLog 5, user 7, crPlayer Ann, strUser Bob enters here; a matching
                // userType gives MLDA, else Ann differs from 7 so chmode becomes ONLY; if crPlayer
                // equals the user, chmode stays unset.
                if (Session["isLog"].ToString() != user.Value && Session["crPlayer"].ToString() != strUser)
                {
                    strReturn = objDb.getUserNamePrivate(Session["isLog"].ToString(), user.Value, invid.Value);

                    if (Session["userType"].ToString() == strReturn)
                    {
                        chmode.Value = "MLDA";
                    }
                    else if (Session["crPlayer"].ToString() != user.Value && Session["crPlayer"].ToString() != strUser)
                    {
                        chmode.Value = "ONLY";
                    }
                }
                else
                {
                    // Reached when isLog equals the user or crPlayer equals the resolved name.
                    chmode.Value = "MLP";
                }
            }
        }
    }
}
