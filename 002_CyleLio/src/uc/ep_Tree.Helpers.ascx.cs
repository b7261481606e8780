using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        private void SetCssClass(RadTreeNode node, string value) { node.CssClass = value; }
        private string GetCssClass(RadTreeNode node) { return node.CssClass; }
        private void SetImageUrl(RadTreeNode node, string value) { node.ImageUrl = value; }
        private void SetBackColor(RadTreeNode node, Color value) { node.BackColor = value; }
        private Color GetBackColor() { return Color.LightYellow; }
        private void SetBorderStyle(RadTreeNode node, BorderStyle value) { node.BorderStyle = value; }
        private void SetBorderWidth(RadTreeNode node, Unit value) { node.BorderWidth = value; }
        private Unit PixelUnit(int value) { return Unit.Pixel(value); }
        private void SetBorderColor(RadTreeNode node, Color value) { node.BorderColor = value; }
        private Color GetBorderColor() { return Color.Gray; }
        private string GetNodeValue(RadTreeNode node) { return node.Value; }
        private void SetNodeEnabled(RadTreeNode node, bool value) { node.Enabled = value; }

        // enterprise: the session holds the connection string of its own database
        private bool isEnterprise()
        {
            return Session[acDef.SESSIONDBConn] != null;
        }

        // a document still in folder kateri (its name), else ""
        private EpxDB.getData defDoc(string dbConn, string kateri, string formCode)
        {
            return new EpxDB().querySql(dbConn, "select first 1 naziv from dokumenti where tree=@tree and deleted<>1", "tree", kateri);
        }

        private object getPForm(string kateri)
        {
            return new EpxDB().querySql(isEnterprise() ? Session[acDef.SESSIONDBConn].ToString() : ConfigMy.connectionStringConfig, "select pformid from podatki where id=@id", "id", kateri).retMsg;
        }

        private int session_appint(string key)
        {
            return System.Convert.ToInt32(session_appst(key));
        }

        private object session_appst(string key)
        {
            return Session[key] ?? Application[key];
        }

        private void BindDataToRadTreeView(RadTreeView tree, DataSet ds)
        {
            tree.DataFieldID = "TREE_DOX_ID";
            tree.DataFieldParentID = "ID_MASTER";
            tree.DataTextField = "TEXT";
            tree.DataValueField = "TREE_DOX_ID";
            tree.DataSource = ds;
            tree.DataBind();
        }
    }
}
