/*
 * Shows a tree of user and group nodes read from the Users table, and sets which admin and
 * permission sections are visible based on the profile name and the query string. On the first
 * request Page_Load calls bindTree_User, which loads the viewer's stored filter and then binds the
 * rows it selects. Tree_User_NodeBound styles each row as it binds, and Button13_Click rebinds it.
 * When a folder selection is posted, Page_Load checks it through EpxDB and may redirect before the
 * tree is touched.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CyleLio;
using LogicNP.CryptoLicensing;
using Telerik.Web.UI;


namespace CyleLio.uc
{
    [AjaxPro.AjaxNamespace("ep_Users")]
    public partial class ep_Users : System.Web.UI.UserControl
    {
        protected Telerik.Web.UI.RadCodeBlock RCBUsers;
        protected System.Web.UI.HtmlControls.HtmlGenericControl hideadmin;
        protected System.Web.UI.HtmlControls.HtmlGenericControl hidepermission;
        protected System.Web.UI.WebControls.ImageButton Users_permission;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.UpdateProgress PageUpdateProgress;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.CheckBox CB_SEND_MAIL;
        protected System.Web.UI.WebControls.CheckBox CB_SEND_SMS;
        protected System.Web.UI.WebControls.CheckBox CB_CHAT_SMS;
        protected System.Web.UI.WebControls.CheckBox CBSSL;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TextBox TextBox6;
        protected Telerik.Web.UI.RadToolTip RadToolTip3;
        protected Telerik.Web.UI.RadTreeView Tree_User;
        protected Telerik.Web.UI.RadTreeViewContextMenu FolderCMU;
        protected Telerik.Web.UI.RadTreeViewContextMenu UserCMU;
        protected System.Web.UI.HtmlControls.HtmlGenericControl invit_options;
        protected Telerik.Web.UI.RadNumericTextBox DOWNLOAD_LIMIT;
        protected Telerik.Web.UI.RadDatePicker EXPIRATION_DATE;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.HtmlControls.HtmlInputText username;
        protected System.Web.UI.HtmlControls.HtmlInputText doc_node;
        protected System.Web.UI.HtmlControls.HtmlInputText inv_id;
        protected System.Web.UI.WebControls.Button Users_Send;
        protected System.Web.UI.WebControls.Button Users_Refresh;
        protected System.Web.UI.WebControls.Button Users_Folder;

        /// <summary>
        /// Returns "*" when the signed-in profile name is "admin" and the given name otherwise. If
        /// reading Profile throws, it falls back to the given name.
        /// </summary>
        protected string getAdmin(string user)
        {
            string username_admin ;
            

            try
            {                               
                if (Profile.UserName == "admin")
                {
                    username_admin = "*";                  
                }
                else
                {
                    username_admin = user;
                }               
                   
                
            }
            catch (Exception ex)
            {
                username_admin = user;
            }

            return username_admin;

        }

        /// <summary>
        /// Runs two queries. The first reads the viewer's own row to get user_filter, and the
        /// second uses that filter to select the rows that make up the tree.
        /// </summary>
        protected void bindTree_User()
        {
            EpxDB epdb = new EpxDB();
            DataSet ds = new DataSet();
            string username_admin = "";
            string user_filter;
            string user_fullname, user_mail;

            // These two conditions are complements, so exactly one assignment runs: the id query
            // value for an admin who passes one, or the signed-in name in every other case.
            if (Request.QueryString["id"] != null && Profile.UserName == "admin")
                username_admin = Request.QueryString["id"].ToString();

            if (Request.QueryString["id"] == null || Profile.UserName != "admin")
                username_admin = this.Page.User.Identity.Name;

            // For an admin this replaces the chosen name with "*", so the lookup below reads
            // UserName='*' whatever id was passed. A user "jdoe" looks up 'jdoe'.
            username_admin = getAdmin(username_admin);

            // Single quotes are doubled so the name stays inside the quoted literal.
            ds = epdb.getData("Users", "UserName,FullName,email,user_filter", " where UserName='" + (username_admin ?? "").Replace("'", "''") + "'", "").retData;

            // Only a null DataSet returns early. The lines below assume at least one row in the
            // Users table.
            if (ds == null)
                return;

            // user_filter holds SQL condition text that is placed directly after WHERE in the
            // second query.
            user_filter = ds.Tables["Users"].Rows[0]["user_filter"].ToString();
            user_fullname = ds.Tables["Users"].Rows[0]["FullName"].ToString();
            user_mail = ds.Tables["Users"].Rows[0]["email"].ToString();

            // The hidden username field gets the same choice as above, but without the "*"
            // substitution.
            if (Request.QueryString["id"] != null && Profile.UserName == "admin")
                username.Value = Request.QueryString["id"].ToString() ;

            if (Request.QueryString["id"] == null || Profile.UserName != "admin")
                username.Value = this.Page.User.Identity.Name;

            // Sorting by admin descending puts admin rows ahead of the others among siblings, then
            // orders by UserName.
            ds = epdb.getData("Users", "UserName,FullName,admin,email,node_id,parent_id,node_type,group_name", " where " + user_filter + " ", " order by admin desc,UserName  ").retData;

            // node_id and parent_id build the hierarchy. The FullName text set here is replaced in
            // Tree_User_NodeBound for group nodes, and for user nodes when the viewer is admin.
            Tree_User.DataFieldID = "node_id";
            Tree_User.DataFieldParentID = "parent_id";
            Tree_User.DataTextField = "FullName";
            Tree_User.DataValueField = "UserName";
            Tree_User.DataSource = ds;
            Tree_User.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string hide_admin;
            EpxDB epdb;
            string filename_verify;

            // The setting must exist, because ToString on a missing key throws.
            if (ConfigurationManager.AppSettings["SEND_SMS"].ToString() == "1")
                CB_SEND_SMS.Checked = false;

            AjaxPro.Utility.RegisterTypeForAjax(typeof(ep_Users));

            hide_admin = "";
            // A posted RCBFolder marks a folder or invitation post. Here inv_id and the file query
            // value must be present. The control redirects home when the lookup returns "" or
            // returns the same value as the id query. Response.Redirect ends the response.
            if (Request.Form["RCBFolder"] != null)
            {
                if (Request.Form["user"] != null)
                    hide_admin = Request.Form["user"];

                doc_node.Value = Request.Form["RCBFolder"].ToString();

                inv_id.Value = Request.Form["inv_id"].ToString();

                epdb = new EpxDB();
                filename_verify = epdb.lookupFieldsValue1(Request.QueryString["file"].ToString(), inv_id.Value, hide_admin);

                if (filename_verify == "")
                    Response.Redirect("~/Default.aspx");

                if (string.Equals(filename_verify, Request.QueryString["id"].ToString()))
                    Response.Redirect("~/Default.aspx");
            }

            // Mode "1" shows both sections for admin, and mode "0" hides them and empties and
            // disables the tree. Any other mode leaves the markup's defaults.
            if (Profile.UserName == "admin" && Request.QueryString["mode"] == "1")
            {
                hideadmin.Visible = true;
                hidepermission.Visible = true;
            }

            if (Profile.UserName == "admin" && Request.QueryString["mode"] == "0")
            {
                hideadmin.Visible = false;
                hidepermission.Visible = false;
                Tree_User.Nodes.Clear();
                Tree_User.Enabled = false;
            }

            if (Profile.UserName == "guest")
            {
                hideadmin.Visible = true;
                hidepermission.Visible = false;
            }

            if (this.Page.User.Identity.Name == "anonymous")
                Tree_User.Visible = false;

            // The tree is bound only on the first request, and postbacks keep its nodes from view
            // state. Button13_Click is the path that rebinds it.
            if (!IsPostBack)
            {
                bindTree_User();

                // The click script copies this checkbox's state to the element whose id is
                // "ctl00$ctl01$" followed by its ClientID.
                CB_SEND_SMS.Attributes.Add("OnClick", "javascript:document.getElementById('ctl00$ctl01$" + CB_SEND_SMS.ClientID + "').checked=this.checked;");

                TextBox6.Text = "";
            }

        }

        /// <summary>
        /// DataItem is the DataRowView of the bound row. A node_type of "G" makes a group node, and
        /// any other value makes a user node. For example, a row with G and admin "1" gets the
        /// folder icon, the group_name text and node-group-admin.
        /// </summary>
        protected void Tree_User_NodeBound(object sender, RadTreeNodeEventArgs e)
        {
            DataRowView drv;
            RadTreeNode node;
            string node_type = "";
            string full_name = "";
            string admin;

            drv = (DataRowView)e.Node.DataItem;
            node = e.Node;

            node_type = drv["node_type"].ToString();
            full_name = drv["FullName"].ToString();
            admin = drv["admin"].ToString();

            if (node_type == "G")
            {
                node.ImageUrl = "image/icon/2008/folder.png";
                node.Text = drv["group_name"].ToString();
                node.CssClass = "node-group";

                if (admin == "1")
                    node.CssClass = "node-group-admin";
            }
            else
            {
                node.ImageUrl = "image/icon/2008/preferences.png";
                node.CssClass = "node-user";

                if (admin == "1")
                    node.CssClass = "node-user-admin";

                // Admin viewers see user nodes as "UserName - FullName". Other viewers keep the
                // FullName set at bind time.
                if (Profile.UserName == "admin")
                    node.Text = drv["UserName"].ToString() + " - " + drv["FullName"].ToString();
            }

        }

        /// <summary>
        /// Rebinds the tree from the database and clears the status label.
        /// </summary>
        protected void Button13_Click(object sender, EventArgs e)
        {
            bindTree_User();
            Label1.Text = "";
        }
    }
}
