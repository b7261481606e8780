/*
 * Styles each node as Tree_Doc binds it. The row's look columns (button, icon, caption, level,
 * folder type) choose the node's CSS class, image and border. For the document tree in auto mode,
 * two calls to the sp_trpung_auto procedure decide its image and whether it is enabled. The blocks
 * run in order, and each later match overwrites the CssClass and ImageUrl set before it, so the
 * last rule that applies wins. AjaxNamespace publishes the control's Ajax methods under the name
 * ep_Tree.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using AjaxPro;
using System.Data;
using System.Drawing;

namespace CyleLio.uc
{
    [AjaxNamespace("ep_Tree")]
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        protected void Tree_Doc_NodeBound(object o, RadTreeNodeEventArgs e)
        {
            System.Data.DataRowView dataBoundItem;
            RadTreeNode node;
            string button, caption, icon, id, levelNodes, typeTree, typeFolder;

            EpxDB db;

            DataSet ds;


            dataBoundItem = (DataRowView)e.Node.DataItem;
            // the tree's queries select none of the look columns: one they don't select reads as empty
            foreach (string c in new[] { "Caption", "CaptionLength", "Icon", "Button", "ID_AREA", "LevelNodes", "TreeType", "TypeFolder" }) if (!dataBoundItem.Row.Table.Columns.Contains(c)) dataBoundItem.Row.Table.Columns.Add(c);
            node = e.Node;

            node.CssClass = "TreeNode";
            node.ImageUrl = "images/tree/folder.gif";

            caption = dataBoundItem["Caption"].ToString().Trim();

            try
            {
                // CaptionLength counts the caption including its leading character, which is
                // dropped: Caption ".pdf" with length 4 gives Substring(1, 3) = "pdf". An empty,
                // non-numeric or 0 length throws, and the trimmed caption is kept as it is.
                caption = caption.Substring(1, Convert.ToInt32(dataBoundItem["CaptionLength"].ToString()) - 1);
            }
            catch (Exception)
            {
            }

            icon = dataBoundItem["Icon"].ToString();
            button = dataBoundItem["Button"].ToString();
            id = dataBoundItem["ID_AREA"].ToString();
            levelNodes = dataBoundItem["LevelNodes"].ToString();
            typeTree = dataBoundItem["TreeType"].ToString();
            typeFolder = dataBoundItem["TypeFolder"].ToString();


            // Button "YES" makes a yellow button node, with a gray box when TypeFolder is "S".
            // "NO" makes a plain node, boxed for "F", and gives it the root style when ID_AREA is
            // "0".
            if (button == "YES")
            {
                node.CssClass = "TreeNodeButton";
                node.ImageUrl = "images/tree/button.gif";
                node.BackColor = Color.LightYellow;

                if (typeFolder == "S")
                {
                    node.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
                    node.BorderWidth = Unit.Pixel(1);
                    node.BorderColor = Color.Gray;
                }
            }

            if (button == "NO")
            {
                node.CssClass = "TreeNodeNoButton";
                node.ImageUrl = "images/tree/nobutton.gif";

                if (typeFolder == "F")
                {
                    node.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
                    node.BorderWidth = Unit.Pixel(1);
                    node.BorderColor = Color.Gray;
                }

                if (id == "0")
                {
                    node.CssClass = "TreeNodeRoot";
                    node.ImageUrl = "images/tree/root.gif";
                }
            }

            if (caption != "")
            {
                // Any icon value other than "NONE", including the empty value of a missing column,
                // gives the icon style. The known extensions then pick their own class, with an
                // Open variant for doc, xls, pdf and txt when TreeType is "DOC".
                if (icon != "NONE")
                {
                    node.CssClass = "TreeNodeIcon";
                    node.ImageUrl = "images/tree/icon.gif";

                    if (caption == "doc")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeDoc";

                        if (typeTree == "DOC")
                            node.CssClass = "TreeNodeDocOpen";
                    }

                    if (caption == "xls")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeXls";

                        if (typeTree == "DOC")
                            node.CssClass = "TreeNodeXlsOpen";
                    }

                    if (caption == "pdf")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodePdf";

                        if (typeTree == "DOC")
                            node.CssClass = "TreeNodePdfOpen";
                    }

                    if (caption == "txt")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeTxt";

                        if (typeTree == "DOC")
                            node.CssClass = "TreeNodeTxtOpen";
                    }

                    if (caption == "zip")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeZip";
                    }

                    if (caption == "jpg")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeJpg";
                    }

                    if (caption == "htm")
                    {
                        node.ImageUrl = "images/tree/" + caption + ".gif";
                        node.CssClass = "TreeNodeHtm";
                    }

                    // This replaces any image chosen above: caption "pdf" ends up with
                    // images/files/pdf.gif, or images/files/unknown.gif when that file is not on
                    // the server. Only the class set by the branches remains.
                    node.ImageUrl = "images/files/" + caption + ".gif";

                    if (!File.Exists(Server.MapPath("~/images/files/" + caption + ".gif")))
                    {
                        node.ImageUrl = "images/files/unknown.gif";
                    }
                }

                // Icon "FILE", and then LevelNodes "1", override the class and image once more,
                // each adding a 1px border for its own TypeFolder value.
                if (icon == "FILE")
                {
                    node.CssClass = "TreeNodeFile";
                    node.ImageUrl = "images/tree/file_" + caption + ".gif";

                    if (typeFolder == "F")
                    {
                        node.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
                        node.BorderWidth = Unit.Pixel(1);
                    }
                }

                if (levelNodes == "1")
                {
                    node.CssClass = "TreeNodeLevel";
                    node.ImageUrl = "images/tree/level.gif";

                    if (typeFolder == "A")
                    {
                        node.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
                        node.BorderWidth = Unit.Pixel(1);
                    }
                }
            }


            // Runs only in a control whose ID contains "Doc", with Session TreeType "DOC" and
            // CollapseAll set. Session["TreeType"] must hold a value in such a control, because
            // ToString is called on it.
            if (ID.IndexOf("Doc") >= 0 && Session["TreeType"].ToString() == "DOC" && Session["CollapseAll"] != null)
            {
                node.CssClass = node.CssClass + " TreeNodeAuto";

                db = new EpxDB();

                // The condition is split on commas into procedure arguments that follow the mode.
                // Node value 17 and code c give SELECT * FROM sp_trpung_auto(@p0, @p1, @p2, @p3,
                // @p4) with get_klasyf, 0, 17, c, A. A comma inside the value or the code adds
                // more arguments.
                var ret = db.getData("sp_trpung_auto", "get_klasyf", "0," + node.Value + "," + Session["code"].ToString() + ",A", "");

                ds = ret.retData;

                // Any row marks the node as auto; no row, or an error (retData null), disables it.
                if (ds != null)
                {
                    node.ImageUrl = "images/tree/auto.gif";
                }
                else
                {
                    node.Enabled = false;
                }

                ret = db.getData("sp_trpung_auto", "get_folder", "0," + node.Value + "," + Session["code"].ToString() + ",A", "");

                ds = ret.retData;

                // A get_folder row enables the node again even after it was disabled above. A
                // DBNull Folder is not null, so any first row passes.
                if (ds != null && ds.Tables[0].Rows[0]["Folder"] != null)
                {
                    node.Enabled = true;
                }
            }
        }

    }
}
