/*
 * Finds which table holds a document, looks up one row by the pk query value, and redirects the
 * browser: to download.aspx when a row without a dtdelete value is found, otherwise to
 * ep_Msg.aspx. The table name comes either from the dbser column of CalbeLorDocset (cod path) or
 * straight from tabName. It is kept in Session["MyTableName"], and the key column name is read
 * from Session["CalbelorDoc"]. Session["Sel"] gates the lookup, so while it stays set, each
 * request goes to the message page instead.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI.Upload;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace CyleLio.uc
{
    public partial class ep_Doc : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["EntityName"] = "SCOMessage";

            if (Request.QueryString["cod"] != null)
            {
                long cod;
                // Response.Redirect ends the response here, so a non-numeric cod never reaches the
                // query below.
                if (!long.TryParse(Request.QueryString["cod"], out cod))
                { Response.Redirect("~/Default.aspx"); }

                CalbelorDB db1 = new CalbelorDB();
                DataSet ds1 = new DataSet();
                ds1 = db1.getTable("CalbelorDoc", Session["connstring"].ToString(), "select dbser from CalbeLorDocset where dbcod=" + cod + ""  , "").retData;
                Session["dbcod"] = Request.QueryString["cod"];
                Session["CalbelorDoc"] = "scomessageid";

                Session["MyTableName"] = ds1.Tables[0].Rows[0]["dbser"].ToString();
                }

            else if (Request.QueryString["tabName"] != null)
            {
                // Only letters, digits, underscore and dollar pass, because the name is pasted
                // into the SQL below as a table identifier.
                if (Request.QueryString["tabName"] == "" || !Regex.IsMatch(Request.QueryString["tabName"], "^[A-Za-z0-9_$]+$"))
                { Response.Redirect("~/Default.aspx"); }
                else
                { Session["MyTableName"] = Request.QueryString["tabName"]; }
            }
            else { Response.Redirect("~/Default.aspx"); }

            if (Session["Sel"] == null)
                {
                long pk;
                if (!long.TryParse(Request.QueryString["pk"], out pk))
                { Response.Redirect("ep_Msg.aspx?id=" + Request.QueryString["pk"] + ""); }

                CalbelorDB db = new CalbelorDB();

                // For example, cod=5 mapping to table T and pk=12 gives "select scomessageid, *
                // from T where scomessageid=12".
                DataSet ds = db.getTable("CalbelorDoc",Session["connstring"].ToString(), "select " + Session["CalbelorDoc"] + ", * from " + Session["MyTableName"] + " where " + Session["CalbelorDoc"] + "=" + pk + " " ,"").retData;

                if (ds != null )
                {
                    if  (ds.Tables[0].Rows.Count != 0) {

                        // Stored before the dtdelete check, so Sel stays set even when the row is
                        // deleted and the redirect below fires.
                        Session["Sel"] = ds.Tables[0].Rows[0][Session["CalbelorDoc"].ToString()].ToString();

                if (ds.Tables[0].Rows[0]["dtdelete"].ToString() != "")
                {
                    Response.Redirect("ep_Msg.aspx?id=" + ds.Tables[0].Rows[0][Session["CalbelorDoc"].ToString()] + "&dtdelete=" + ds.Tables[0].Rows[0]["dtdelete"] + "");
                }
                    }
                }

                if (Session["Sel"] == null)
                {
                    Response.Redirect("ep_Msg.aspx?id=" + Request.QueryString["pk"] + "");
                    }
                else
                { Response.Redirect("download.aspx?id=" + Session["Sel"] + "&tabName=" + Session["MyTableName"] + ""); }
            }
            else { {   Response.Redirect("ep_Msg.aspx?id=" + Request.QueryString["pk"] + ""); } }

        }
    }
}
