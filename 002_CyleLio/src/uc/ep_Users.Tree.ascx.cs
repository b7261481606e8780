/*
 * Server-side handlers of ep_Users that fill and use the Tree_User RadTreeView from the ep_Users
 * table. Users_Folder_Click stores an EpxDB.getData result for the current username in
 * ViewState["post_data"], and publicTree and Tree_User_NodeClick later read it back to decide
 * which users to load. publicTree rebinds the tree for one of three cases: posted data, a
 * signed-in user without it, or an anonymous visitor. Users_permission_Click writes the checked
 * nodes as folder rows in ep_Users_Folders, and database errors are either swallowed or shown only
 * through Label1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Telerik.Web.UI;
using AjaxPro;
using Telerik.Security;
using System.Data;

namespace CyleLio
{
    namespace uc
    {
        public partial class ep_Users : System.Web.UI.UserControl
        {
            protected void Tree_User_NodeClick(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
            {
                DataSet ds_user;
                // A non-numeric node value makes Convert.ToInt32 throw; the empty catch swallows
                // it, so such a click does nothing.
                string userID = Tree_User.SelectedValue;
                // click на кој било мој подреден user

                try
                {
                    EpxDB db = new EpxDB();
                    // During an authenticated AJAX callback the query looks for users whose
                    // adminUserID is the clicked ID; otherwise it loads the clicked user by ID.
                    if (AjaxPro.Utility.IsCallback && Page.User.Identity.IsAuthenticated)
                    {
                        ds_user = db.getData("ep_Users", "data", "(adminUserID = " + Convert.ToInt32(userID).ToString() + ")", "").retData;
                    }
                    else
                    {
                        ds_user = db.getData("ep_Users", "data", "(ID = " + Convert.ToInt32(userID).ToString() + ")", "").retData;
                    }
                    if (ds_user != null)
                    {
                        if (IsPostBack)
                        {// ако е click на мој userID || ја има промената username
                            // Focus and ExpandAllNodes run only when the postback is also an AJAX
                            // callback.
                            if (AjaxPro.Utility.IsCallback)
                            {
                                Tree_User.Focus();
                                Tree_User.ExpandAllNodes();
                            }
                        }
                        else
                        {// првиот пат кога се load-ува
                            // A null ViewState entry casts to null and reading retMsg then throws,
                            // which the catch below swallows.
                            publicTree(((EpxDB.getData)ViewState["post_data"]).retMsg);
                        }
                    }
                }
                catch (Exception ex) { }
            }

            public void publicTree(string kateri)
            {
                EpxDB de = new EpxDB();
                // The branches are tested in order; when post_data exists but kateri is not the
                // literal "post_data", none of them runs and the tree keeps its nodes.
                Tree_User.DataSource = null;
                DataSet ds_user = new DataSet();
                string post_userID = "";
                string adminUserID;

                if ((ViewState["post_data"] != null) && (kateri == "post_data"))
                {// postuvani se podatoci
                    // retMsg serves as the admin's ID and the first row's ID as the posted user's
                    // ID; the query returns that admin plus every user whose adminUserID is the
                    // posted user, ordered by fname.
                    adminUserID = ((EpxDB.getData)ViewState["post_data"]).retMsg.ToString();
                    post_userID = ((EpxDB.getData)ViewState["post_data"]).retData.Tables[0].Rows[0]["ID"].ToString();

                    ds_user = de.getData("ep_Users", "username,fname,lname,adminUserID,isAdmin",
                        "(ID = " + adminUserID + ") OR ((adminUserID = " + post_userID + ")) " +
                        "ORDER BY fname", "").retData;
                    if (ds_user != null)
                    {
                        Tree_User.Nodes.Clear();
                        bindTree_User(ds_user);
                        if (Page.User.Identity.IsAuthenticated == false)
                        {
                            Tree_User.Enabled = false;
                        }
                        // The hidden username field is set to the posted user's name, and
                        // Users_Folder_Click reads this field.
                        username.Value = ((EpxDB.getData)ViewState["post_data"]).retData.Tables[0].Rows[0]["username"].ToString();
                    }
                }
                else if (Page.User.Identity.IsAuthenticated && (ViewState["post_data"] == null))
                {// не се postuvani, ама се login-ирани
                    ds_user = de.getData("ep_Users", "username,fname,lname,adminUserID,isAdmin",
                        "(username = N'" + username.Value.Replace("'", "''") + "')", "ORDER BY fname").retData;
                    if (ds_user != null)
                    {
                        Tree_User.Nodes.Clear();
                        bindTree_User(ds_user);
                        if (Page.User.Identity.IsAuthenticated == false)
                        {
                            Tree_User.Enabled = false;
                        }
                    }
                }
                else if ((ViewState["post_data"] == null))
                {// не се postuvani, не се login-ирани
                    // An anonymous visitor gets the 'admin' row in a disabled tree; this branch
                    // does not clear existing nodes first.
                    ds_user = de.getData("ep_Users", "username,fname,lname,adminUserID,isAdmin", "username = 'admin'", "").retData;
                    if (ds_user != null)
                    {
                        bindTree_User(ds_user);
                        Tree_User.Enabled = false;
                    }
                }

            }
            // ========================================================================================================================

            protected void Users_Folder_Click(object sender, EventArgs e)
            {// кога ќе почне апликацијата, или ќе се стисні copyroot
                // getAdmin is consulted only for signed-in users; anonymous ones use the field
                // value as it stands.
                string adminUserName = Page.User.Identity.IsAuthenticated ? getAdmin(username.Value) : username.Value;
                EpxDB de = new EpxDB();
                DataSet ds_user;
                string retMsg = "";
                // Nothing runs for the literal name admin, so ViewState["post_data"] keeps its
                // previous value.
                if (username.Value != "admin")
                {
                    try
                    {
                        if (Page.User.Identity.IsAuthenticated)
                        {
                            ds_user = de.getData("ep_Users", "ID", "(username = N'" + adminUserName.Replace("'", "''") + "')", "").retData;
                            if (ds_user != null)
                            {
                                retMsg = de.getData("ep_Users_Folders", "folder", "(userID = " + ds_user.Tables[0].Rows[0][0].ToString() + ")", "").retMsg;
                            }
                        }
                        // bindTree_User runs for anonymous users too, and any exception up to here
                        // is swallowed with retMsg left as it was.
                        bindTree_User();
                    }
                    catch (Exception ex) { }
                    // A reply containing the same marker word that begins the error texts in
                    // Users_permission_Click clears post_data; otherwise the whole getData result,
                    // not just its data set, is kept, which is what the casts in publicTree and
                    // Tree_User_NodeClick expect.
                    if (retMsg == null || !retMsg.Contains("Грешка"))
                    {
                        ViewState["post_data"] = de.getData("ep_Users", "ID,username", "(username = N'" + username.Value.Replace("'", "''") + "')", "");
                    }
                    else
                    {
                        ViewState["post_data"] = null;
                    }
                }
            }
            // ========================================================================================================================

            protected void Users_permission_Click(object sender, System.Web.UI.ImageClickEventArgs e)
            {// копчето: Земи ги измените 
             // кога стиснуваме копчето.. потоа на посакувани users, да се запише во корен на корисникот (userID)

                RadTreeView tv = ((RadTreeView)(FindControl("Tree_User")));
                // tv is found by the Tree_User ID, so both loops walk the same checked nodes, the
                // outer one as users and the inner one as folders. With two fully checked nodes a
                // and b, four rows are inserted: (id of a, a), (id of a, b), (id of b, a), (id of
                // b, b).
                IList<RadTreeNode> checkedNodes = tv.CheckedNodes;
                EpxDB de = new EpxDB();
                DataSet ds_user;

                // Cleared first so only errors from this click stay shown.
                Label1.Text = "";
                //како проверувач.. доколку ги нема, па ги внесува сите од новодобиен листа
                foreach (RadTreeNode TreeNode in Tree_User.CheckedNodes)
                {
                    try
                    {
                        // Each node's value is taken as a username; a user that is not found sets
                        // the error label and skips that node's inserts.
                        ds_user = de.getData("ep_Users", "ID", "(username = N'" + TreeNode.Value.ToString().Replace("'", "''") + "')", "").retData;
                        if (ds_user != null)
                        {
                            string data_userID = Convert.ToInt32(ds_user.Tables[0].Rows[0]["ID"]).ToString();
                            foreach (RadTreeNode TreeNode1 in checkedNodes)
                            {
                                // Partly checked nodes are not written as folders.
                                if (TreeNode1.CheckState != TreeNodeCheckState.Indeterminate)
                                {
                                    string retMsg = de.setData("ep_Users_Folders", "folder",
                                        "(userID," + "folder" + ") VALUES(" + data_userID + ",N'" + TreeNode1.Value.Replace("'", "''") + "')").retMsg;
                                    // Any non-empty reply from setData counts as a failure, and
                                    // later successes do not clear the label.
                                    if (retMsg != "")
                                        Label1.Text = "Грешка: измените не се зачувани";
                                }
                            }
                        }
                        else
                        {
                            Label1.Text = "Грешка: измените не се зачувани";
                        }

                    }
                    catch (Exception ex) { Label1.Text = "Грешка: измените не се зачувани"; }
                }

            }
        }
    }
}
