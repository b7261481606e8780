// Stands in for the item base class of Telerik.Web.UI (ControlItem): a control with a Text and a Value;
// panel items, menu items and tree nodes derive from it.
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class ControlItem : WebControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public string Value
        {
            get { return (string)ViewState["Value"] ?? ""; }
            set { ViewState["Value"] = value; }
        }
    }
}
