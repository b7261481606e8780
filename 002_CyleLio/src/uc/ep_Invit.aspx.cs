/*
 * Lists invitations in GridView1, and each row holds a nested gvUsers grid with the users invited
 * to that row. The select strings are stored in session so that paging, deletes and tab clicks can
 * re-apply the same query before re-binding. Button7 picks invitations by USER_ID and sets
 * ScriptId "0", while Button8 picks them by SCENE_UID and sets ScriptId "1", which hides the edit
 * and delete buttons during row binding. A dId query value hides the main grid and tabs and points
 * SqlDataSource4 at GridView2 instead. Most query swaps happen only when the IsDemoData app
 * setting is "Yes".
 */
using System;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls;

namespace CyleLio.uc
{
    public class ep_Invit : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager DocScriptManager;
        protected Telerik.Web.UI.RadWindowManager PresWin;
        protected Telerik.Web.UI.RadWindow EditWindow;
        protected SqlDataSource SqlDataSource2;
        protected SqlDataSource SqlDataSource1;
        protected SqlDataSource SqlDataSource4;
        protected ImageButton Default_Refresh;
        protected Button Button7;
        protected Button Button8;
        protected GridView GridView1;
        protected GridView GridView2;

        /// <summary>
        /// The visibility step before the IsPostBack check runs on every request, and everything
        /// after that check runs only on the first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            String InvitID;

            EpxDB myEpxDB;

            DataSet myDataSet;

            InvitID = "";

            if (Request.QueryString["dId"] != null)
            {
                GridView1.Visible = false;
                Button7.Visible = false;
                Button8.Visible = false;
            }

            if (IsPostBack)
            {
                return;
            }

            // ScriptId "0" marks the owner tab as the default, and GridView1_RowDataBound reads it
            // to decide which buttons to show.
            Session["ScriptId"] = "0";

            myEpxDB = new EpxDB();

            myDataSet = new DataSet();

            // A non-empty InvitId in session wins over the login name. For example, InvitId "42"
            // makes InvitID "42" and sets SceneOwnerId to "42", and with no InvitId the user's
            // identity name becomes the key.
            if (Session["InvitId"] != null && Session["InvitId"].ToString() != "")
            {
                myDataSet = myEpxDB.querySql(ConfigMy.connectionStringConfig, "SELECT P_Invit FROM prirotec_plik WHERE ID=@id", "id", Session["InvitId"].ToString()).retData;

                InvitID = Session["InvitId"].ToString();

                Session["SceneOwnerId"] = Session["InvitId"].ToString();
            }
            else
            {
                myDataSet = myEpxDB.querySql(ConfigMy.connectionStringConfig, "SELECT P_Invit FROM prirotec_plik WHERE USER_ID=@id", "id", Page.User.Identity.Name).retData;

                InvitID = Page.User.Identity.Name;
            }

            if (ConfigurationManager.AppSettings["IsDemoData"].ToString() == "Yes")
            {
                // The @dId and @InvitId parameters named here must be supplied by SqlDataSource4's
                // declared parameters.
                if (Request.QueryString["dId"] != null)
                {
                    SqlDataSource4.SelectCommand = "SELECT * FROM prirotec_plik.P_Invit WHERE SCENE_UID=@dId AND USER_ID=@InvitId";

                    Session["UsersSelect"] = "SELECT * FROM prirotec_plik.P_Invit WHERE SCENE_UID=@dId AND USER_ID=@InvitId";
                }
            }

            // With dId present the load ends here, so GridView1 is not bound and InvitSelect is
            // not written on this request.
            if (Request.QueryString["dId"] != null)
            {
                return;
            }

            if (ConfigurationManager.AppSettings["IsDemoData"].ToString() == "Yes")
            {
                // The parameter default is the value bound to @InvitID in the select below.
                SqlDataSource2.SelectParameters["InvitID"].DefaultValue = InvitID;

                SqlDataSource2.SelectCommand = "SELECT * FROM prirotec_plik.`P_Invit` WHERE USER_ID=@InvitID";

                // Later postback handlers copy this string back into SqlDataSource2 before calling
                // DataBind.
                Session["InvitSelect"] = "SELECT * FROM prirotec_plik.`P_Invit` WHERE USER_ID=@InvitID";
            }

            GridView1.DataBind();
        }

        /// <summary>
        /// For each data row, binds its nested gvUsers grid to the users whose view ID equals the
        /// row's ID, then hides buttons according to ScriptId.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            GridView gv = (GridView)e.Row.FindControl("gvUsers");

            // SqlDataSource1 is shared by every row and its SelectCommand is replaced on each
            // call, so the nested grid must be bound right after this assignment.
            SqlDataSource1.SelectCommand = "SELECT * FROM prirotec_plik.P_Invit_User_View WHERE ID=" + ((DataRowView)e.Row.DataItem)["ID"].ToString() + "";

            Session["InvitUserSelect"] = "SELECT * FROM prirotec_plik.P_Invit_User_View WHERE ID=" + ((DataRowView)e.Row.DataItem)["ID"].ToString() + "";

            gv.DataSource = SqlDataSource1;
            gv.DataBind();

            // After the whole grid is bound, this session entry holds the nested grid of the last
            // data row.
            Session["InvitUserGrid"] = gv;

            // ScriptId "1", the scene tab, hides the row's edit button and every delete button in
            // the nested grid.
            if (Session["ScriptId"] != null && Session["ScriptId"].ToString() == "1")
            {
                ((ImageButton)e.Row.FindControl("imgEdit")).Visible = false;

                int rwIndx;

                for (rwIndx = 0; rwIndx < gv.Rows.Count; rwIndx++)
                {
                    ((ImageButton)gv.Rows[rwIndx].FindControl("imgDelete")).Visible = false;
                }
            }

            // Only the owner tab, ScriptId "0", goes on to the single-user check.
            if (Session["ScriptId"] == null || Session["ScriptId"].ToString() != "0")
            {
                return;
            }

            // On the owner tab the last remaining invited user can't be deleted, because the
            // delete button is hidden when the nested grid has exactly one row.
            if (gv.Rows.Count == 1)
            {
                ((ImageButton)gv.Rows[0].FindControl("imgDelete")).Visible = false;
            }
        }

        /// <summary>
        /// Handles the DeleteUser command from a nested grid, where CommandArgument carries the
        /// P_Invit_User ID.
        /// </summary>
        protected void gvUsers_RowDeleting(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteUser")
            {
                try
                {
                    String IID;

                    IID = e.CommandArgument.ToString();

                    SqlDataSource1.DeleteCommand = "DELETE From prirotec_plik.`P_Invit_User` WHERE ID=@IID";
                    // Clearing first keeps repeated deletes from stacking more than one IID
                    // parameter.
                    SqlDataSource1.DeleteParameters.Clear();
                    SqlDataSource1.DeleteParameters.Add("IID", IID);
                    SqlDataSource1.Delete();

                    // Re-binding GridView1 rebuilds every nested grid, so the deleted user
                    // disappears from the page.
                    SqlDataSource2.SelectCommand = Session["InvitSelect"].ToString();

                    GridView1.DataBind();

                }

                catch (Exception ex)
                {

                }
            }

        }

        /// <summary>
        /// Paging needs the saved query restored, otherwise the grid would re-bind with the data
        /// source's declared command.
        /// </summary>
        protected void GridView1_PageIndexChanged(object sender, EventArgs e)
        {
            if (Session["InvitSelect"] != null)
            {
                SqlDataSource2.SelectCommand = Session["InvitSelect"].ToString();
                GridView1.DataBind();
            }
            return;
        }

        /// <summary>
        /// Restores the saved select after a delete so the re-bind shows the same set of
        /// invitations.
        /// </summary>
        protected void GridView1_RowDeleted(object sender, GridViewDeletedEventArgs e)
        {
            SqlDataSource2.SelectCommand = Session["InvitSelect"].ToString();
            GridView1.DataBind();
            return;
        }

        /// <summary>
        /// Refresh action that re-binds with the saved query when one exists.
        /// </summary>
        protected void Button32_Click(object sender, EventArgs e)
        {
            if (Session["InvitSelect"] != null)
            {
                SqlDataSource2.SelectCommand = Session["InvitSelect"].ToString();
                GridView1.DataBind();
            }
        }

        /// <summary>
        /// Same per-row nested binding as GridView1, but no buttons are hidden.
        /// </summary>
        protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                SqlDataSource1.SelectCommand = "SELECT * FROM prirotec_plik.P_Invit_User_View WHERE ID=" + ((DataRowView)e.Row.DataItem)["ID"].ToString() + "";

                GridView gv = (GridView)e.Row.FindControl("gvUsers");
                gv.DataSource = SqlDataSource1;
                gv.DataBind();
            }

        }

        /// <summary>
        /// Handles DeleteInvit only and finds the invitation key through the clicked control's
        /// naming container, which is the grid row, and then its RowIndex in DataKeys.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName != "DeleteInvit")
            {
                return;
            }

            String dID;

            dID = GridView1.DataKeys[((GridViewRow)((System.Web.UI.Control)e.CommandSource).NamingContainer).RowIndex].Value.ToString();

            if (ConfigurationManager.AppSettings["IsDemoData"].ToString() != "Yes")
            {
                return;
            }

            // The invitation's user rows are deleted before the invitation row itself.
            SqlDataSource2.DeleteCommand = "DELETE From prirotec_plik.`P_Invit_User` WHERE INVIT_ID='" + dID + "'";
            SqlDataSource2.Delete();

            SqlDataSource2.DeleteCommand = "DELETE From prirotec_plik.`P_Invit` WHERE ID='" + dID + "'";
            SqlDataSource2.Delete();

            // Only the command is restored here, and the grid is not re-bound in this handler.
            SqlDataSource2.SelectCommand = Session["InvitSelect"].ToString();
        }

        /// <summary>
        /// Owner tab: selects invitations by USER_ID, sets ScriptId "0" so edit and delete stay
        /// visible, and marks this button as the selected tab.
        /// </summary>
        protected void Button7_Click(object sender, EventArgs e)
        {
            if (ConfigurationManager.AppSettings["IsDemoData"].ToString() == "Yes")
            {
                SqlDataSource2.SelectParameters["InvitID"].DefaultValue = Session["InvitId"].ToString();

                SqlDataSource2.SelectCommand = "SELECT * FROM prirotec_plik.`P_Invit` WHERE USER_ID=@InvitID";

                Session["InvitSelect"] = "SELECT * FROM prirotec_plik.`P_Invit` WHERE USER_ID=@InvitID";
            }

            Session["ScriptId"] = "0";

            GridView1.DataBind();

            Button8.CssClass = "TabButton";
            Button7.CssClass = "TabSelected";
        }

        protected void Button8_Click(object sender, EventArgs e)
        {
            if (ConfigurationManager.AppSettings["IsDemoData"].ToString() == "Yes")
            {
                // The same InvitID parameter is compared with SCENE_UID here instead of USER_ID.
                SqlDataSource2.SelectParameters["InvitID"].DefaultValue = Session["InvitId"].ToString();

                SqlDataSource2.SelectCommand = "SELECT * FROM prirotec_plik.`P_Invit` WHERE SCENE_UID=@InvitID";

                Session["InvitSelect"] = "SELECT * FROM prirotec_plik.`P_Invit` WHERE SCENE_UID=@InvitID";
            }

            // ScriptId "1" makes GridView1_RowDataBound hide edit and delete buttons during the
            // DataBind below.
            Session["ScriptId"] = "1";

            GridView1.DataBind();

            Button7.CssClass = "TabButton";
            Button8.CssClass = "TabSelected";
        }

        /// <summary>
        /// Restores the dId query saved by Page_Load before GridView2 re-binds for the new page.
        /// </summary>
        protected void GridView2_PageIndexChanged(object sender, EventArgs e)
        {
            if (Session["UsersSelect"] != null)
            {
                SqlDataSource4.SelectCommand = Session["UsersSelect"].ToString();

                GridView2.DataBind();
            }
            return;
        }
    }
}
