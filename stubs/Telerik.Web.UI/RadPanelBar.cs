// Stands in for RadPanelBar of Telerik.Web.UI: a list of items (declared in the markup under <Items>), each a link that
// posts back and raises ItemClick with the clicked item.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadPanelItem : ControlItem { }

    public class RadPanelItemCollection : List<RadPanelItem> { }

    public class RadPanelBarEventArgs : EventArgs
    {
        public RadPanelBarEventArgs(RadPanelItem item) { Item = item; }

        public RadPanelItem Item { get; private set; }
    }

    public delegate void RadPanelBarEventHandler(object sender, RadPanelBarEventArgs e);

    [ParseChildren(true)]
    public class RadPanelBar : WebControl, IPostBackEventHandler
    {
        private readonly RadPanelItemCollection items = new RadPanelItemCollection();

        public RadPanelBar() : base(HtmlTextWriterTag.Ul) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadPanelItemCollection Items { get { return items; } }

        public event RadPanelBarEventHandler ItemClick;

        public void RaisePostBackEvent(string eventArgument)
        {
            int i;
            if (int.TryParse(eventArgument, out i) && i >= 0 && i < items.Count && ItemClick != null)
                ItemClick(this, new RadPanelBarEventArgs(items[i]));
        }

        /// <summary>
        /// Writes one bare ul of li links for the top-level items only, where the library's
        /// RadPanelBar renders skinned markup with its client-side object and script.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].Visible) continue;
                writer.Write("<li><a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString())) + "\">");
                writer.Write(HttpUtility.HtmlEncode(items[i].Text));
                writer.Write("</a></li>");
            }
        }
    }
}
