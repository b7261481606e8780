/*
 * Runs the folder side of ep_Tree: AjaxPro methods create folders through
 * two_base.procedure.p_foldertrigger and list a folder's images, and folderTree binds an enote
 * unit with its direct children into Tree_Doc and sets its context menus. Each query goes through
 * the getData extension with the full SELECT as its second argument, so getData runs that text as
 * given and returns the first cell in retMsg, or "ERR: getData". A formid of "qDValidation"
 * replaces the user with "eDnevnik". The folder click uses "$USER" in that case and then rebuilds
 * the document tree.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxPro;
using Telerik.Web.UI;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        [AjaxMethod]
        public string createSubFolder(string kateri_n, string username, string formid)
        {
            EpxDB exdb;
            string exVal, ret;
            try
            {
                // formid must not be null: Equals would throw, and the method would return "".
                if (formid.Equals("qDValidation"))
                {
                    username = "eDnevnik";
                }

                exdb = new EpxDB();
                // Passes 3 with kateri_n and the user twice, where createFolder passes 2 and only
                // the user. The server's local time goes in as a quoted 'yyyy-MM-dd HH:mm:ss'
                // literal. retMsg holds the procedure's first cell, "" when there is no row, or
                // "ERR: getData".
                exVal = exdb.getData("two_base", "select two_base.procedure.p_foldertrigger(3,'" + sqlText(kateri_n) + "',null,'" + sqlText(username) + "','" + sqlText(username) + "',null,1000," + string.Format(" '{0:yyyy-MM-dd HH:mm:ss}'", DateTime.Now) + ")", "isnull").retMsg;
                ret = exVal;
            }
            catch (Exception ee)
            {
                ret = "";
            }

            return ret;
        }


        [AjaxMethod]
        public string createFolder(string kateri_n, string username, string formid)
        {
            EpxDB exdb;
            string exVal, ret;
            try
            {
                if (formid.Equals("qDValidation"))
                {
                    username = "eDnevnik";
                }

                exdb = new EpxDB();
                exVal = exdb.getData("two_base", "select two_base.procedure.p_foldertrigger(2,'" + sqlText(username) + "','" + sqlText(username) + "',null,1000," + string.Format(" '{0:yyyy-MM-dd HH:mm:ss}'", DateTime.Now) + ")", "isnull").retMsg;
                ret = exVal;
            }
            catch (Exception ee)
            {
                ret = "";
            }

            return ret;
        }


        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public ReturnImages getImages(string kateri, string formid)
        {
            string username;
            string s;

            DataSet ds;

            if (formid.Equals("qDValidation"))
            {
                username = "eDnevnik";
            }
            else
            {
                username = HttpContext.Current.Session["username"].ToString();
            }

            ReturnImages ri = new ReturnImages();
            // Only 200 names fit. A 201st row throws, and the catch then sets the count to 0 and
            // returns the exception text.
            ri.retImages = new string[200];

            s = "select images from documents";
            // The LIKE matches names that start with kateri followed by a literal underscore
            // (escaped with a backslash) and skips URL entries: for kateri "A1" it finds "A1_x"
            // but not "A10".
            s = s + " where name like '" + sqlText(kateri) + "\\_%' escape '\\' and ext<>'URL' ORDER BY name";

            try
            {
                EpxDB exdb = new EpxDB();

                // Because fields is "" and the SELECT is passed as the condition, getData runs s
                // unchanged. querySql names the filled table after the word that follows FROM,
                // which is why Tables["documents"] resolves.
                ds = exdb.getData("two_base", "", s, "isnull").retData;

                // With no rows, ds is null and the count is left as it was; retError is "" in both
                // cases.
                if (ds != null)
                {
                    ri.retImageCount = ds.Tables["documents"].Rows.Count;

                    for (int i = 0; i < ds.Tables["documents"].Rows.Count; i++)
                    {
                        ri.retImages[i] = ds.Tables["documents"].Rows[i]["images"].ToString();
                    }
                }

                ri.retError = "";
            }
            catch (Exception e)
            {
                ri.retImageCount = 0;
                ri.retError = e.ToString();
            }


            return ri;
        }

        public void folderTree(string kateri)
        {
            EpxDB exdb = new EpxDB();

            DataSet ds;

            // getData appends the condition because it starts with "where", so the rows are the
            // unit kateri and the units whose parent it is.
            ds = exdb.getData("two_base", "select sifra_enota id, sifra_enota_avtobus parent_id, naziv polnaziv, sifra_enota sifra from enote", " where sifra_enota='" + sqlText(kateri) + "' or sifra_enota_avtobus='" + sqlText(kateri) + "'", "isnull").retData;

            if (ds == null)
            {
                return;
            }

            Tree_Doc.DataFieldID = "id";
            Tree_Doc.DataFieldParentID = "parent_id";
            Tree_Doc.DataTextField = "polnaziv";
            Tree_Doc.DataValueField = "sifra";
            // Clearing the selected unit's parent id makes it the top node, with its children
            // beneath it.
            foreach (DataRow row in ds.Tables[0].Rows) if (row[0].ToString() == kateri) row[1] = DBNull.Value;
            Tree_Doc.DataSource = ds;
            Tree_Doc.DataBind();

            Tree_Doc.ContextMenus.Clear();

            RadTreeViewContextMenu Tree_Doc_MenuNew = new RadTreeViewContextMenu();
            Tree_Doc_MenuNew.ID = "Tree_Doc_MenuNew";
            Tree_Doc_MenuNew.Flow = ItemFlow.Horizontal;

            RadMenuItem addDocument = new RadMenuItem();
            addDocument.ExpandMode = MenuItemExpandMode.ClientSide;
            addDocument.Text = "Nov dokument";
            Tree_Doc_MenuNew.Items.Add(addDocument);
            Tree_Doc.ContextMenus.Add(Tree_Doc_MenuNew);

            RadTreeViewContextMenu Tree_Doc_MenuDocument = new RadTreeViewContextMenu();
            Tree_Doc_MenuDocument.ID = "Tree_Doc_MenuDocument";
            Tree_Doc_MenuDocument.Flow = ItemFlow.Horizontal;

            RadMenuItem renameItem = new RadMenuItem();
            renameItem.ExpandMode = MenuItemExpandMode.ClientSide;
            renameItem.Text = "Preimenuj";
            Tree_Doc_MenuDocument.Items.Add(renameItem);
            RadMenuItem deleteDocument = new RadMenuItem();
            deleteDocument.ExpandMode = MenuItemExpandMode.ClientSide;
            deleteDocument.Text = "Izbriši";
            Tree_Doc_MenuDocument.Items.Add(deleteDocument);
            Tree_Doc.ContextMenus.Add(Tree_Doc_MenuDocument);

            RadTreeViewContextMenu Tree_Doc_MenuFolder = new RadTreeViewContextMenu();
            Tree_Doc_MenuFolder.ID = "Tree_Doc_MenuFolder";
            Tree_Doc_MenuFolder.Flow = ItemFlow.Horizontal;

            RadMenuItem renameFolder = new RadMenuItem();
            renameFolder.ExpandMode = MenuItemExpandMode.ClientSide;
            renameFolder.Text = "Preimenuj";
            Tree_Doc_MenuFolder.Items.Add(renameFolder);
            Tree_Doc.ContextMenus.Add(Tree_Doc_MenuFolder);

            // Nodes with the four fixed values get no menu. Other root nodes get the "Nov
            // dokument" menu, and deeper nodes get the folder menu.
            foreach (RadTreeNode k in Tree_Doc.GetAllNodes())
            {
                if (k.Value != "$IGROUP" && k.Value != "!INTERNET" && k.Value != "$ROOT" && k.Value != "$USER")
                {
                    k.ContextMenuID = k.Level > 0 ? "Tree_Doc_MenuFolder" : "Tree_Doc_MenuNew";
                }
            }
        }

        protected void Tree_Doc_Folder_Click(object sender, EventArgs e)
        {
            try
            {
                string username = this.username.Text;

                try
                {
                    // Inside a qDValidation control, the folder is made for "$USER" instead of the
                    // name typed in the box.
                    if (this.ClientID.IndexOf("qDValidation") >= 0)
                    {
                        username = "$USER";
                    }
                }
                catch (Exception emr)
                {

                }

                EpxDB exdb = new EpxDB();
                // The result is not used and failures are swallowed; the refresh below runs either
                // way and rebinds the dokumenti tree.
                string exVal = exdb.getData("two_base", "select two_base.procedure.p_foldertrigger(2,'" + sqlText(username) + "','" + sqlText(username) + "',null,1000," + string.Format(" '{0:yyyy-MM-dd HH:mm:ss}'", DateTime.Now) + ")", "isnull").retMsg;
            }
            catch (Exception er)
            {

            }

            Tree_Doc_Refresh(this, null);
        }
    }
}
