/*
 * Links the grid to the tree in ep_Tree: picking a grid row selects and reveals the matching
 * Tree_Doc node and swaps the grid for the tree, and a button toggles the CBOpt option list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Telerik.Web.UI;
using FirebirdSql.Data.FirebirdClient;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        /// <summary>
        /// Obsługa zaznaczenia elementu w drzewie (Tree_Doc)
        /// </summary>
        protected void Tree_Grid_SelectedIndexChanged(object sender, EventArgs e)
        {
            Tree_Doc.UnselectAllNodes();

            // The node value comes from the fourth cell of the first selected row; when no node
            // has that value, the grid stays visible.
            string nodeValue = Tree_Grid.SelectedItems[0].Cells[3].Text;
            RadTreeNode node = Tree_Doc.FindNodeByValue(nodeValue);
            if (node == null)
                return;
            // Expanding the parent nodes makes the selected node visible.
            node.Selected = true;
            node.ExpandParentNodes();
            Tree_Grid.Visible = false;
            Tree_Doc.Visible = true;
        }
        /// <summary>
        /// Zamiana stanu
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (CBOpt.Visible)
            {
                CBOpt.Visible = false;
            }
            else
            {
                CBOpt.Visible = true;
            }
        }
    }
}
