using FirebirdSql.Data.FirebirdClient;
using Telerik.Web.UI;


namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
    }
}
