/*
 * Runs the document side of the ep_Tree control: it binds the dokumenti rows a user may see into
 * Tree_Doc, streams one document to the browser, and, through AjaxPro methods, moves or renames a
 * document. Each value placed in SQL text passes through sqlText first. The ownership rule is the
 * same everywhere: closed_user is the user, or '0' for shared rows. The Ajax methods take the user
 * from Session["user_id"], while the refresh takes the signed-in identity; a control whose ID
 * contains "Admin" acts as "admin".
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

using AjaxPro;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b, and null stays null.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected void Tree_Doc_Refresh(object sender, EventArgs e)
        {
            Tree_Doc.Visible = true;
            Tree_Grid.Visible = false;
            string closed = this.Page.User.Identity.Name;
            try
            {
                // A null ID makes IndexOf throw; the empty catch then keeps the signed-in name.
                if (this.ID.IndexOf("Admin") >= 0) closed = "admin";
            }
            catch (Exception ex){}
            EpxDB db = new EpxDB();
            // Lists the rows that are not deleted and belong to this user or to everyone ('0'),
            // sorted by naziv, with tree as the parent id so that folders nest.
            DataSet ds = db.getTable("dokumenti", "CAST(id as nvarchar(40)) as id, naziv, CAST(tree as INT) as tree",
                                   "deleted<>1 and closed_user IN( '" + sqlText(closed) + "', '0')", "ORDER BY naziv").retData;
            if (ds == null)
            {
                Tree_Doc.Nodes.Clear();
            }
            else
            {
                Tree_Doc.DataFieldID = "id";
                Tree_Doc.DataFieldParentID = "tree";
                Tree_Doc.DataTextField = "naziv";
                Tree_Doc.DataValueField = "id";
            }
            Tree_Doc.DataSource = ds;
            Tree_Doc.DataBind();
        }

        protected void ButDown_Click(object sender, EventArgs e)
        {
            EpxDB db = new EpxDB();
            DataSet ds;
            string name;
            int size;
            DataRow row;
            byte[] img;

            ds = db.getTable("dokumenti", "naziv, ext, velikost, tip, image, image_orig", "id='" + sqlText(P_PK.Text) + "'", "").retData;
            if (ds == null) return;

            name = ds.Tables["dokumenti"].Rows[0]["naziv"].ToString();
            // A name without a dot gets ext appended as stored, so the saved file carries an
            // extension.
            if (name.IndexOf(".") == -1)
            {
                name = name + ds.Tables["dokumenti"].Rows[0]["ext"].ToString();
            }
            size = 0;
            // If velikost can't be parsed, size stays 0, and then no Content-Length header is
            // sent.
            try
            {
                size = int.Parse(ds.Tables["dokumenti"].Rows[0]["velikost"].ToString());
            }
            catch (Exception ex) { }
            img = new byte[0];
            row = ds.Tables["dokumenti"].Rows[0];
            // When tip is "1", the image column is served and its real length becomes size; any
            // other tip serves image_orig with the stored velikost.
            if (ds.Tables["dokumenti"].Rows[0]["tip"].ToString() == "1")
            {
                img = (byte[])row["image"];
                size = img.Length;
            }
            else
            {
                img = (byte[])row["image_orig"];
            }

            Response.Clear();
            Response.Buffer = true;
            Response.AddHeader("Content-Disposition", "attachment;filename=" + name);
            Response.ContentType = "application/octet-stream";
            if (size > 0)
            {
                Response.AddHeader("Content-Length", size.ToString());
            }
            Response.BinaryWrite(img);
            Response.Flush();
            Response.End();
        }

        /// <summary>
        /// Uses the same rule as Tree_Doc_Refresh: it returns "admin" when the control ID contains
        /// "Admin", and otherwise returns the given user, including when ID is null.
        /// </summary>
        protected string getAdmin(string user)
        {
            string admin = user;
            
            try
            {
                if (this.ID.IndexOf("Admin") >= 0)
                {
                    admin = "admin";
                }
            }
            catch (Exception ex)
            {
                admin = user;
            }

            return admin;
        }

        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string dropObject(string source, string destination, string dest_view)
        {
            DataSet ds;
            string extra;

            try
            {
                EpxDB db = new EpxDB();
                // dest_view "1" with docFilter "1" moves only the user's own document, into a
                // pot_predmet folder the user owns, and clears registar. With docFilter "0" the
                // document becomes shared ('0'). dest_view "2" makes it the user's own. Any other
                // combination, a missing destination folder or an empty source returns "".
                if (source != "")
                {
                    if (dest_view == "1")
                    {
                        if (HttpContext.Current.Session["docFilter"].ToString() == "1")
                        {
                            ds = db.getTable("pot_predmet", "id", "id='" + sqlText(destination) + "' AND closed_user='" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "'", "").retData;
                            if (ds != null)
                            {
                                extra = "registar=NULL";
                                db.updTable("dokumenti", "tree='" + sqlText(destination) + "', " + extra, "id='" + sqlText(source) + "' AND closed_user='" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "'", "");
                                // "OK" means the update was sent; the result of updTable is not
                                // read.
                                return "OK";
                            }
                        }
                        if (HttpContext.Current.Session["docFilter"].ToString() == "0")
                        {
                            extra = "closed_user='0'";
                            db.updTable("dokumenti", "tree='" + sqlText(destination) + "', " + extra, "id='" + sqlText(source) + "' AND closed_user IN ('" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "', '0')", "");
                            return "OK";
                        }
                    }
                    if (dest_view == "2")
                    {
                        extra = "closed_user='" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "'";
                        db.updTable("dokumenti", "tree='" + sqlText(destination) + "', " + extra, "id='" + sqlText(source) + "' AND closed_user='" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "'", "");
                        return "OK";
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing session key throws on ToString and ends up here.
                return "TapakaErr";
            }
            return "";
        }

        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string renameObject(string kateri, string newName)
        {
            string ret;

            try
            {
                EpxDB db = new EpxDB();
                // Quotes are doubled here just as sqlText does; a null newName throws, and the
                // method returns "TapakaErr".
                newName = newName.Replace("'", "''");
                if (kateri != "")
                {
                    db.updTable("dokumenti", "naziv='" + newName + "'", "id='" + sqlText(kateri) + "' AND closed_user IN ('" + sqlText(HttpContext.Current.Session["user_id"].ToString()) + "', '0')", "");
                    ret = "OK";
                }
                else
                {
                    ret = "";
                }
            }
            catch (Exception ex)
            {
                ret = "TapakaErr";
            }
            return ret;
        }
    }
}
