// Stands in for the context menu of RadTreeView (Telerik.Web.UI): its items, declared under <Items> or added in code,
// render as a hidden list (id = the menu's ClientID) for the page's script; a node names its menu in data-contextmenu.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum ItemFlow { Vertical, Horizontal }

    public enum MenuItemExpandMode { ClientSide }

    public class RadMenuItem : ControlItem
    {
        public MenuItemExpandMode ExpandMode { get; set; }
    }

    public class RadMenuItemCollection : List<RadMenuItem> { }

    [ParseChildren(true)]
    public class RadTreeViewContextMenu : WebControl
    {
        private readonly RadMenuItemCollection items = new RadMenuItemCollection();

        public RadTreeViewContextMenu() : base(HtmlTextWriterTag.Ul)
        {
            Style["display"] = "none";
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadMenuItemCollection Items { get { return items; } }

        public ItemFlow Flow { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (RadMenuItem item in items)
                writer.Write("<li data-value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\">" + HttpUtility.HtmlEncode(item.Text) + "</li>");
        }
    }
}
