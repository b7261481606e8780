// Stand-in for the Silverlight server control of System.Web.Silverlight (not served by any registry):
// renders the plug-in object with its Source, as the page needs; the plug-in itself is not rebuilt.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.SilverlightControls
{
    public class Silverlight : WebControl
    {
        public Silverlight() : base(HtmlTextWriterTag.Object) { }

        public string Source
        {
            get { return (string)ViewState["Source"]; }
            set { ViewState["Source"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("data", "data:application/x-silverlight-2,");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "application/x-silverlight-2");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, "source");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Source == null ? "" : ResolveUrl(Source));
            writer.RenderBeginTag(HtmlTextWriterTag.Param);
            writer.RenderEndTag();
        }
    }
}
