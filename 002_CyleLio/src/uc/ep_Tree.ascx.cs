/*
 * Sets up a tree-and-grid user control on each request: it registers the class with AjaxPro, shows
 * or hides the tree menu, and shows or hides the grid's Owner column based on query-string flags.
 * Page_Load shows the Owner column when public=yes, and Tree_Grid_PreRender hides it on a first
 * (non-postback) request. Because PreRender runs after Load, the column's visibility on a given
 * request depends on both methods.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;

namespace CyleLio.uc
{
    [AjaxPro.AjaxNamespace("ep_Tree")]
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        protected Telerik.Web.UI.RadCodeBlock rcb2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl treemenu;
        protected System.Web.UI.HtmlControls.HtmlGenericControl hideadmin;
        protected System.Web.UI.WebControls.TextBox SearchBox;
        protected System.Web.UI.WebControls.ImageButton SearchButton;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.UpdateProgress PageUpdateProgress;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.CheckBoxList CBOpt;
        protected Telerik.Web.UI.RadGrid Tree_Grid;
        protected Telerik.Web.UI.RadTreeView Tree_Doc;
        protected Telerik.Web.UI.RadTreeViewContextMenu DocumentCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu DocumentCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu PictureCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu PictureCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu AdobeCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu AdobeCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu WordCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu WordCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu ExcelCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu ExcelCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu FileCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu FileCMPublic;
        protected Telerik.Web.UI.RadTreeViewContextMenu VideoCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu FolderCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu CanCM;
        protected Telerik.Web.UI.RadTreeViewContextMenu FolderCMPublic;
        protected System.Web.UI.WebControls.TextBox P_PK;
        protected System.Web.UI.WebControls.TextBox username;
        protected System.Web.UI.WebControls.Button ButDown;
        protected System.Web.UI.WebControls.Button ButDelete;
        protected System.Web.UI.WebControls.Button Tree_Refresh;
        protected System.Web.UI.WebControls.Button Tree_Folder;
        protected System.Web.UI.WebControls.Button Tree_Delete;
        protected System.Web.UI.WebControls.HiddenField hfSearchChanged;

        /// <summary>
        /// Runs on every request, postbacks included, so every step here is reapplied each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registering the type lets AjaxPro client script reach the control's Ajax-exposed
            // members under the ep_Tree namespace.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(ep_Tree));
            treemenu.Visible = true;
            // The comparison is exact and case-sensitive, so only "yes" hides the menu. A missing
            // key yields null and leaves it visible.
            if (Request.QueryString["appmenu"] == "yes")
            {
                treemenu.Visible = false;
            }

            AccessPublicGallery(Tree_Grid);
            // Resets the search-changed flag to "0" on every load, so client script sees a fresh
            // value after each round trip.
            hfSearchChanged.Value = "0";
        }

        #region Button -Download, Delete
        /// <summary>
        /// Only on a first request does this hide every column whose header is exactly "Owner". It
        /// runs after Page_Load, so it overrides AccessPublicGallery on that request.
        /// </summary>
        protected void Tree_Grid_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                foreach (Telerik.Web.UI.GridColumn col in Tree_Grid.MasterTableView.Columns)
                {
                    if (col.HeaderText.Equals("Owner"))
                    {
                        col.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// With public=yes, makes every column headed exactly "Owner" visible. It never hides
        /// columns, so any other value leaves them unchanged.
        /// </summary>
        protected void AccessPublicGallery(Telerik.Web.UI.RadGrid Gallery_Grid)
        {
            string optPublic = Request.QueryString["public"];
            if (optPublic == "yes")
            {
                foreach (Telerik.Web.UI.GridColumn col in Gallery_Grid.MasterTableView.Columns)
                {
                    if (col.HeaderText.Equals("Owner"))
                    {
                        col.Visible = true;
                    }
                }
            }
        }

        #endregion
    }
}
