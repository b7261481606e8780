/*
 * Plain result holder nested in ep_Tree, carrying an array of image strings, a count and an error
 * text as public fields.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using LogicNP;

using AjaxPro;

namespace CyleLio.uc
{
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        public class ReturnImages
        {
            public ReturnImages()
            {
            }

            public string[] retImages;
            public int retImageCount;
            public string retError;
        }
    }
}
