/*
 * Displays a folder page to a signed-in user, keyed on the session value epMail. On first load it
 * looks up a recipient by the email in the query string and fills hidden text boxes with the
 * lookup key, an invoice reference and the session user. Clicking the button lists every recipient
 * sharing that invoice reference. Each listed item links back to this page, carrying the reference
 * and the recipient's email. The text box ediinv carries the reference from load to click.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;

namespace CyleLio.uc
{
    public partial class ViewFolder : System.Web.UI.Page
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void getDocument(string docnum,string invid)
        {
            EpxDB _DB = new EpxDB();
            // Compares EMAIL case-insensitively by upper-casing both sides of the match.
            System.Data.DataSet ds = _DB.getTable("", "", "WHERE (UPPER(EMAIL) = UPPER ('" + EscapeSql(docnum) + "'))", "").retData;
            if (ds == null)
            {
                return;
            }
            string _Verify = ds.Tables["Recipient"].Rows[0]["Pass"].ToString();
            string _User = ds.Tables["Recipient"].Rows[0]["Email"].ToString();
            P_PK.Text = docnum;
            ediid.Text = docnum;
            // The value put in ediinv becomes the Docref filter in Button1_Click and the pik value
            // in every item link.
            ediinv.Text = invid;
            if (Session["epMail"] == null)
            {
                Response.Redirect("HomeView.aspx?do=error");
            }
            ediuser.Text = Session["epMail"].ToString();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (HttpContext.Current.Session["epMail"] == null)
            {
                Response.Redirect("~/Default.aspx");
            }
            if (Request.QueryString["mail"] != null)
            {
                Session["GetUser"] = Request.QueryString["mail"].ToString();
            }
            if (!IsPostBack)
            {
                if (Request.QueryString["url"] != null)
                {
                    // Runs only when url is present; without pik, the mail parameter becomes the
                    // lookup key and the reference is empty, so ?url=x&mail=a@b calls
                    // getDocument("a@b", "").
                    if (Request.QueryString["pik"] == null)
                    {
                        getDocument(Request.QueryString["mail"].ToString(), "");
                    }
                    else
                    {
                        getDocument(Request.QueryString["url"].ToString(), Request.QueryString["pik"].ToString());
                    }
                }
                if (Request.QueryString["url"] == null)
                {
                    Session["GetTarget"] = null;
                }
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            EpxDB _DB = new EpxDB();
            // Selects the recipients whose Docref equals the reference kept in ediinv from the
            // last load.
            DataSet ds = _DB.getTable("", "", "WHERE (Docref = '" + EscapeSql(ediinv.Text) + "')", "Email").retData;
            if (ds == null)
            {
                return;
            }
            DataList1.DataSource = ds.Tables["Recipient"];
            DataList1.DataBind();
        }
        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            System.Web.UI.WebControls.DataListItem item = e.Item;
            HtmlControl aone = (HtmlControl)item.FindControl("aone");
            aone.Attributes.Add("href", "ViewFolder.aspx?pik="+ediinv.Text+"&url="+((Label)item.FindControl("Email")).Text);
        }
    }
}
