/*
 * Provides small lookups for ep_Tree: it picks the connection string, reads a session or
 * application value, fetches a folder's form id or first document, and binds a
 * TREE_DOX_ID/ID_MASTER tree.
 */
using System.Data;
using Telerik.Web.UI;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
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

        private string getPForm(string kateri)
        {
            // retMsg is the pformid of the first row, "" when no podatki row has that id, or "ERR:
            // " followed by the message.
            return new EpxDB().querySql(isEnterprise() ? Session[acDef.SESSIONDBConn].ToString() : ConfigMy.connectionStringConfig, "select pformid from podatki where id=@id", "id", kateri).retMsg;
        }

        private int session_appint(string key)
        {
            // A missing key gives 0, through Convert.ToInt32 of null; a non-numeric value throws.
            return System.Convert.ToInt32(session_appst(key));
        }

        private object session_appst(string key)
        {
            // The session value wins; the application value is read only when the session has
            // none.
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
