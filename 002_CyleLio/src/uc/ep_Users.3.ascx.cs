using Telerik.Web.UI;
using System.Security;
using System.Web.Security;
using System.Web;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;

namespace CyleLio.uc
{
    [AjaxPro.AjaxNamespace("ep_Users")]
    public partial class ep_Users : System.Web.UI.UserControl
    {
    }
}
