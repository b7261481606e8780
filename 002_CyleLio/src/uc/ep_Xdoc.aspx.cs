/*
 * Shows one document page. On first load, the query-string values oid and invoice go to
 * getDocument, which looks up the document and its counterparty, fills the text boxes and points
 * the myframe element at a partner profiles page. The ediinv box filled there is later read by
 * Button1_Click, which binds matching inffakp rows to DataList1, and by DataList1_ItemDataBound,
 * which makes each row open the archive in the browser. Values put into SQL filters pass through
 * SqlEscape first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxPro;

namespace CyleLio.uc
{
    [AjaxNamespace("ep_Xdoc")]
    public partial class ep_Xdoc : System.Web.UI.Page
    {
        public void getDocument(string docnum, string invid)
        {
            EpxDB db = new EpxDB();
            // Joins the document header to its counterparty by extid and keeps only rows whose
            // p_pk equals docnum.
            DataSet data = db.getTable("inffa", "inffakp|misto_dor|contragent|po", "and contragent.pk = inffakp.extid and inffakp.p_pk = '" + SqlEscape(docnum) + "'", "").retData;
            if (data == null)
            {
                return;
            }
            string contragentPk = data.Tables["contragent"].Rows[0]["pk"].ToString();
            string clientName = data.Tables["contragent"].Rows[0]["name"].ToString();
            P_PK.Text = docnum;
            ediid.Text = docnum;
            ediinv.Text = invid;
            if (Session["userId"] == null)
            {
                // Response.Redirect with one argument ends the current response, so the session
                // read below only runs for a signed-in user.
                Response.Redirect("ep_Xdoc.aspx");
            }
            ediuser.Text = Session["userId"].ToString();
            if (contragentPk == null)
            {
                return;
            }
            HtmlGenericControl mainDoc = (HtmlGenericControl)this.FindControl("myframe");
            string action = "partnerData.aspx?what=profiles";
            mainDoc.Attributes["src"] = action;
            mainDoc.Attributes["width"] = "100%";
            mainDoc.Attributes["height"] = "100%";
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal: O'Neil
        /// becomes O''Neil. Null stays null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(ep_Xdoc));
            // Postbacks keep the controls as they were filled on the first load, so the lookup is
            // not run again.
            if (IsPostBack)
            {
                return;
            }
            if (Request.QueryString["oid"] != null)
            {
                if (Request.QueryString["invoice"] != null)
                {
                    getDocument(Request.QueryString["oid"].ToString(), Request.QueryString["invoice"].ToString());
                }
                else
                {
                    // A missing invoice parameter becomes an empty string, so ediinv is still set.
                    getDocument(Request.QueryString["oid"].ToString(), "");
                }
            }
            if (Request.QueryString["p"] == null)
            {
                // Session["comefrom"] is cleared whenever the p parameter is absent.
                Session["comefrom"] = null;
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            EpxDB db = new EpxDB();
            DataSet data = db.getTable("inffa", "inffakp", "and inffakp.extid  = '" + SqlEscape(ediinv.Text) + "'", "").retData;
            if (data == null)
            {
                return;
            }
            DataList1.DataSource = data.Tables["inffakp"];
            DataList1.DataBind();
        }

        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            DataListItem item = (DataListItem)e.Item;
            HtmlControl control = (HtmlControl)item.FindControl("myrow");
            // Both values are JavaScript-encoded because they are placed inside single-quoted
            // arguments of the inline handler.
            control.Attributes.Add("onclick", "openEdiArchive('DOCDOC','" + HttpUtility.JavaScriptStringEncode(ediinv.Text) + "','" + HttpUtility.JavaScriptStringEncode(((Label)item.FindControl("ordid")).Text) + "')");
        }

        public ep_Xdoc()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
        }
    }
}
