// Stands in for the AjaxControlToolkit controls that CyleLio declares (uc/CreateUserCom.ascx.cs): ToolkitScriptManager and NoBot.
using System.Web.UI;

namespace AjaxControlToolkit
{
    // The page's script manager (the toolkit's scripts are not needed here).
    public class ToolkitScriptManager : ScriptManager { }

    // Declared only; nothing reads its verdict.
    public class NoBot : Control { }
}
