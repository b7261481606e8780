/*
 * Supplies the current request's profile and binds a user DataSet to Tree_User, adding expression
 * columns that shape each row into a tree node.
 */
using System.Data;
using System.Web;
using System.Web.Profile;

namespace CyleLio.uc
{
    public partial class ep_Users : System.Web.UI.UserControl
    {
        protected ProfileBase Profile
        {
            // HttpContext.Current is read on each access, so this works only while a request is
            // being served.
            get { return HttpContext.Current.Profile; }
        }

        // binds rows of ep_Users (username, fname, lname, adminUserID, isAdmin) as the users that Tree_User_NodeBound shows
        protected void bindTree_User(DataSet ds)
        {
            // node_id copies username, FullName is fname + ' ' + lname (fname "A" and lname "B"
            // give "A B"), admin copies isAdmin, and node_type is always 'U'. parent_id and
            // group_name have no expression and stay empty, so no row gets a parent. The source
            // columns must exist, and a second call on the same table throws because the column
            // names are already taken.
            DataTable users = ds.Tables[0];
            users.Columns.Add("node_id", typeof(string), "username");
            users.Columns.Add("parent_id", typeof(string));
            users.Columns.Add("FullName", typeof(string), "fname + ' ' + lname");
            users.Columns.Add("admin", typeof(string), "isAdmin");
            users.Columns.Add("node_type", typeof(string), "'U'");
            users.Columns.Add("group_name", typeof(string));

            Tree_User.DataFieldID = "node_id";
            Tree_User.DataFieldParentID = "parent_id";
            Tree_User.DataTextField = "FullName";
            Tree_User.DataValueField = "username";
            Tree_User.DataSource = ds;
            Tree_User.DataBind();
        }
    }
}
