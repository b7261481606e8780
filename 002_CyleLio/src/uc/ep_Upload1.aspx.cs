/*
 * Page whose load handler does nothing.
 */
namespace CyleLio.uc
{
    public class ep_Upload1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {

        }
    }
}
