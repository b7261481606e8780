using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using AjaxPro;
using System.Data;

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
            node = (RadTreeNode)e.Node;

            SetCssClass(node, "TreeNode");
            SetImageUrl(node, "images/tree/folder.gif");

            caption = dataBoundItem["Caption"].ToString().Trim();

            try
            {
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


            if (button == "YES")
            {
                SetCssClass(node, "TreeNodeButton");
                SetImageUrl(node, "images/tree/button.gif");
                SetBackColor(node, GetBackColor());

                if (typeFolder == "S")
                {
                    SetBorderStyle(node, System.Web.UI.WebControls.BorderStyle.Solid);
                    SetBorderWidth(node, PixelUnit(1));
                    SetBorderColor(node, GetBorderColor());
                }
            }

            if (button == "NO")
            {
                SetCssClass(node, "TreeNodeNoButton");
                SetImageUrl(node, "images/tree/nobutton.gif");

                if (typeFolder == "F")
                {
                    SetBorderStyle(node, System.Web.UI.WebControls.BorderStyle.Solid);
                    SetBorderWidth(node, PixelUnit(1));
                    SetBorderColor(node, GetBorderColor());
                }

                if (id == "0")
                {
                    SetCssClass(node, "TreeNodeRoot");
                    SetImageUrl(node, "images/tree/root.gif");
                }
            }

            if (caption != "")
            {
                if (icon != "NONE")
                {
                    SetCssClass(node, "TreeNodeIcon");
                    SetImageUrl(node, "images/tree/icon.gif");

                    if (caption == "doc")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeDoc");

                        if (typeTree == "DOC")
                            SetCssClass(node, "TreeNodeDocOpen");
                    }

                    if (caption == "xls")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeXls");

                        if (typeTree == "DOC")
                            SetCssClass(node, "TreeNodeXlsOpen");
                    }

                    if (caption == "pdf")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodePdf");

                        if (typeTree == "DOC")
                            SetCssClass(node, "TreeNodePdfOpen");
                    }

                    if (caption == "txt")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeTxt");

                        if (typeTree == "DOC")
                            SetCssClass(node, "TreeNodeTxtOpen");
                    }

                    if (caption == "zip")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeZip");
                    }

                    if (caption == "jpg")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeJpg");
                    }

                    if (caption == "htm")
                    {
                        SetImageUrl(node, "images/tree/" + caption + ".gif");
                        SetCssClass(node, "TreeNodeHtm");
                    }

                    SetImageUrl(node, "images/files/" + caption + ".gif");

                    if (!File.Exists(Server.MapPath("~/images/files/" + caption + ".gif")))
                    {
                        SetImageUrl(node, "images/files/unknown.gif");
                    }
                }

                if (icon == "FILE")
                {
                    SetCssClass(node, "TreeNodeFile");
                    SetImageUrl(node, "images/tree/file_" + caption + ".gif");

                    if (typeFolder == "F")
                    {
                        SetBorderStyle(node, System.Web.UI.WebControls.BorderStyle.Solid);
                        SetBorderWidth(node, PixelUnit(1));
                    }
                }

                if (levelNodes == "1")
                {
                    SetCssClass(node, "TreeNodeLevel");
                    SetImageUrl(node, "images/tree/level.gif");

                    if (typeFolder == "A")
                    {
                        SetBorderStyle(node, System.Web.UI.WebControls.BorderStyle.Solid);
                        SetBorderWidth(node, PixelUnit(1));
                    }
                }
            }


            if (ID.IndexOf("Doc") >= 0 && Session["TreeType"].ToString() == "DOC" && Session["CollapseAll"] != null)
            {
                SetCssClass(node, GetCssClass(node) + " TreeNodeAuto");

                db = new EpxDB();

                var ret = db.getData("sp_trpung_auto", "get_klasyf", "0," + GetNodeValue(node) + "," + Session["code"].ToString() + ",A", "");

                ds = ret.retData;

                if (ds != null)
                {
                    SetImageUrl(node, "images/tree/auto.gif");
                }
                else
                {
                    SetNodeEnabled(node, false);
                }

                ret = db.getData("sp_trpung_auto", "get_folder", "0," + GetNodeValue(node) + "," + Session["code"].ToString() + ",A", "");

                ds = ret.retData;

                if (ds != null && ds.Tables[0].Rows[0]["Folder"] != null)
                {
                    SetNodeEnabled(node, true);
                }
            }
        }

    }
}
