// Stands in for the UI controls of Telerik.Web.UI that CyleLio only declares (designer files and fields): plain controls
// that render their children (a div, or nothing of their own), the script manager, the two text boxes and the progress area.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    // The page's script manager (the UpdatePanels need one).
    public class RadScriptManager : ScriptManager { }

    // Holds code blocks (<%= %>) of the markup; renders only its children.
    public class RadCodeBlock : Control { }

    public class RadAjaxManager : Control { }

    public class RadFormDecorator : Control { }

    public class RadProgressManager : Control { }

    public class RadWindowManager : Panel { }

    public class RadWindow : Panel { }

    public class RadToolTip : Panel { }

    public class RadDock : Panel { }

    public class RadSplitter : Panel { }

    public class RadPane : Panel { }

    public class RadSplitBar : Panel { }

    public class RadDatePicker : TextBox { }

    public class RadNumericTextBox : TextBox { }

    public class RadProgressArea : Panel
    {
        public Upload.ProgressIndicators ProgressIndicators
        {
            get { object o = ViewState["ProgressIndicators"]; return o == null ? Upload.ProgressIndicators.SelectedFilesCount : (Upload.ProgressIndicators)o; }
            set { ViewState["ProgressIndicators"] = value; }
        }
    }
}

namespace Telerik.Web.UI.Upload
{
    [System.Flags]
    public enum ProgressIndicators { SelectedFilesCount = 1 }
}

namespace Telerik.Web.UI.Calendar
{
    // CyleLio imports this namespace (ep_Users1.aspx.cs) without using a member of it; this type only makes it exist.
    internal static class NamespaceMarker { }
}
