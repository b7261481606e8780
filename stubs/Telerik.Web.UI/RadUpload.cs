// Stands in for RadUpload of Telerik.Web.UI: renders a file input named <UniqueID>$file0 and makes the form post files
// (multipart). UploadedFiles are the posted files of inputs named <UniqueID>$file<n> that carry a file; a file's
// GetFieldValue(name) reads the posted form field <UniqueID>$<name><n> (the page's script adds such fields beside the input).
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class UploadedFile
    {
        private readonly HttpPostedFile file;
        private readonly string fieldPrefix, fieldSuffix;

        internal UploadedFile(HttpPostedFile file, string fieldPrefix, string fieldSuffix)
        {
            this.file = file;
            this.fieldPrefix = fieldPrefix;
            this.fieldSuffix = fieldSuffix;
        }

        public int ContentLength { get { return file.ContentLength; } }
        public string FileName { get { return file.FileName; } }
        public Stream InputStream { get { return file.InputStream; } }

        public string GetFieldValue(string name)
        {
            return HttpContext.Current.Request.Form[fieldPrefix + name + fieldSuffix];
        }
    }

    public class RadUpload : WebControl
    {
        public RadUpload() : base(HtmlTextWriterTag.Div) { }

        public IList<UploadedFile> UploadedFiles
        {
            get
            {
                List<UploadedFile> list = new List<UploadedFile>();
                HttpFileCollection files = Page.Request.Files;
                string prefix = UniqueID + "$file";
                for (int i = 0; i < files.Count; i++)
                    if (files.AllKeys[i].StartsWith(prefix) && files[i].FileName != "")
                        list.Add(new UploadedFile(files[i], UniqueID + "$", files.AllKeys[i].Substring(prefix.Length)));
                return list;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"file\" name=\"" + UniqueID + "$file0\" id=\"" + ClientID + "_file0\" />");
        }
    }
}
