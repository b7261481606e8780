/*
 * Drives the document tree and search grid of the same control. publicTree fills Tree_Doc from
 * TREE_DOC rows of allowed types. The two delete handlers look up each checked node in TREE_DOC,
 * route it to deleteFolder or deleteObject, and then refresh the tree. The search handler hides
 * the tree and shows Tree_Grid filled by a name match. The grid's ItemDataBound uses the det
 * column that search selects to hook each row's open button to a client-side viewer.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleLio.uc
{
    [AjaxPro.AjaxNamespace("ep_Tree")]
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        public void publicTree(string kateri)
        {
            EpxDB efxdb = new EpxDB();

            DataSet ds = new DataSet();

            string DOC_types = (string)Session[Session["username"] + "-DocTypes"];
            Tree_Doc.Nodes.Clear();

            // The session list is kept only when kateri is null, empty or sorts before "0". Any
            // other kateri, such as "5", or a missing session list switches to the fixed default
            // types.
            if ((DOC_types == null) || !((kateri == null) || (kateri.Equals("")) || (kateri.CompareTo("0") < 0)))
                DOC_types = "'System_Tree', 'Data_Doc', 'Data_dat_File', 'popisniList', 'Elzaj_file' ";

            // DOC_types is spliced into the IN clause as is, so it must be a comma-separated list
            // of quoted literals like the default.
            ds = efxdb.getData("getTree", "txt|", "SELECT TREE_DOX_ID, ID_MASTER, NAZIV||EXT  as TEXT FROM TREE_DOC WHERE TIP in (" + DOC_types + ") ORDER BY SEQ ", "").retData;

            if (ds != null)
            {
                BindDataToRadTreeView(Tree_Doc, ds);
            }

            if (Session["username"] != null)
                username.Text = Session["username"].ToString();
        }



        protected void Tree_Delete_Click(object sender, EventArgs e)
        {
            EpxDB efxdb = new EpxDB();
            DataSet ds = null;
            IList<RadTreeNode> nodes = new List<RadTreeNode>();

            try
            {

                string obrobljen;
                long idDokumenta;

                // Only nodes that are checked and have a numeric Value are processed. obrobljen is
                // the TREE_DOX_ID read back for that value, and the Equals test matches it against
                // the node.
                nodes = Tree_Doc.CheckedNodes;
                foreach (RadTreeNode node in nodes)
                    if ((node.CheckState == TreeNodeCheckState.Checked) && long.TryParse(node.Value, out idDokumenta))
                    {
                        ds = efxdb.getData("getDecImnaMape", "txt|", "SELECT TREE_DOX_ID, NAZIV||EXT FROM TREE_DOC WHERE TREE_DOX_ID=" + idDokumenta, "").retData;
                        if (ds != null)
                        {
                            obrobljen = (ds.Tables[0].Rows[0][0]).ToString();
                            // When session_appint("direktorij_Skupni_dostop") is 1, the node goes
                            // to deleteFolder with tree_pathDok as user and username.Text as
                            // formid. Otherwise deleteObject gets username.Text as naziv, so its
                            // no-dot test applies to that text.
                            if ((session_appint("direktorij_Skupni_dostop") == 1) && (node.Value.Equals(obrobljen)))
                            {
                                deleteFolder(node.Value, (session_appint("tree_pathDok")).ToString(), username.Text);
                            }
                            else
                                if ((ds.Tables[0].Rows.Count > 0) && (node.Value.Equals(obrobljen))) deleteObject(node.Value, username.Text);
                        }
                    }
                // The empty catch below ends the loop on the first exception and skips this
                // refresh.
                Tree_Doc_Refresh(this, null);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Runs the same steps as Tree_Delete_Click but takes ImageClickEventArgs, so an image
        /// button can raise it.
        /// </summary>
        protected void Tree_Delete_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            EpxDB efxdb = new EpxDB();
            DataSet ds = null;
            IList<RadTreeNode> nodes = new List<RadTreeNode>();

            try
            {
                string obrobljen;
                long idDokumenta;
                nodes = Tree_Doc.CheckedNodes;
                foreach (RadTreeNode node in nodes)
                    if ((node.CheckState == TreeNodeCheckState.Checked) && long.TryParse(node.Value, out idDokumenta))
                    {
                        ds = efxdb.getData("getDecImnaMape", "txt|", "SELECT TREE_DOX_ID, NAZIV||EXT FROM TREE_DOC WHERE TREE_DOX_ID=" + idDokumenta, "").retData;
                        if (ds != null)
                        {
                            obrobljen = (ds.Tables[0].Rows[0][0]).ToString();
                            if ((session_appint("direktorij_Skupni_dostop") == 1) && (node.Value.Equals(obrobljen)))
                            {
                                deleteFolder(node.Value, (session_appint("tree_pathDok")).ToString(), username.Text);
                            }
                            else
                                if ((ds.Tables[0].Rows.Count > 0) && (node.Value.Equals(obrobljen))) deleteObject(node.Value, username.Text);
                        }
                    }
                Tree_Doc_Refresh(this, null);
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Runs only for non-empty text. Quotes are doubled, but * and ? typed by the user still
        /// act as GLOB wildcards inside the *text* pattern. When the first CBOpt item is selected,
        /// 1 = 1 lets all types through; otherwise the four listed TIP values are excluded.
        /// </summary>
        protected void SearchButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (SearchBox.Text != "")
            {
                EpxDB efxdb = new EpxDB();
                string iskanNiz = SearchBox.Text.Replace("'", "''");

                // det joins NAZIV, ext, created_by, '-' and the :userName parameter, and
                // Tree_Grid_ItemDataBound turns it into the viewer argument.
                Tree_Grid.DataSource = efxdb.getData("getTree", "txt|", "SELECT TREE_DOX_ID, ID_MASTER, NAZIV, MODIFIED, NAZIV || ext ||created_by ||'-'||:userName det FROM TREE_DOC WHERE " +
                    "TIP in (" + ((String)session_appst(username.Text + "-DocTypes")) + ")" + "AND NAZIV GLOB  \'*" + iskanNiz + "*\'"
                    + "and (" + (CBOpt.Items[0].Selected ? "1" : "0") + " = 1 or TIP not in ('R','ZaposlitevTimu','MojeZaposlitveTimu' , 'DelovniProcesi'))" +
                    " ORDER BY MODIFIED DESC ", ((String)session_appst(username.Text + "-DocTypes")), CBOpt).retData;
                Tree_Grid.DataBind();

                Tree_Doc.Visible = false;
                Tree_Grid.Visible = true;
            }
        }



        /// <summary>
        /// Applies to data rows only. A det cell rendered as "&amp;nbsp;" counts as empty and
        /// leaves the button without an onclick. Otherwise %S_S% markers and single quotes are
        /// stripped so the text fits inside the quoted loadViewer argument.
        /// </summary>
        protected void Tree_Grid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (GridDataItem)e.Item;

                string shranaVnesenih = "";
                string result = "";

                try
                {
                    result = item["det"].Text;
                    if (result.CompareTo("&nbsp;") != 0) shranaVnesenih = result; else shranaVnesenih = "";
                }
                catch (Exception) { shranaVnesenih = result; }

                // The first control of the OpenEnabled cell must be an ImageButton; any other
                // control makes this cast throw.
                ImageButton EditButton = (ImageButton)item["OpenEnabled"].Controls[0];

                if (shranaVnesenih != "")
                {
                    shranaVnesenih = shranaVnesenih.Replace("%S_S%", "");
                    EditButton.Attributes.Add("onclick", "loadViewer('" + shranaVnesenih.Replace("'", "") + "',(document.getElementById('newInfoTab').style.zIndex>$('#infoTab').css('zIndex')))");

                }
            }
        }
    }
}
