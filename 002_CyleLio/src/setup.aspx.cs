/*
 * Lets a session-gated user view and edit a fixed set of application settings, stored as setting
 * elements under applicationSettings in the site's web.config, and upload a file into the default
 * theme's css folder. Page_Load fills the text boxes, colour inputs and logo checkbox from the
 * file, but only on the first request. Button1_Click later reads the same controls back, writes
 * them into a freshly loaded copy of the document and saves it. XmlFile and ConfigFilePath give
 * every editing method the loaded document and its physical path. WriteSetting and RemoveSetting
 * run the same load, change and save cycle for a single key.
 */
using System;
using System.IO;
using System.Xml;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxPro;

namespace CyleLio
{
    /// <summary>
    /// The AjaxNamespace attribute sets the client-side name under which AjaxPro exposes this page
    /// type once Page_Load registers it.
    /// </summary>
    [AjaxNamespace("ep_Setup")]
    public class ep_Setup : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HtmlGenericControl SETUPTABLE;
        protected TextBox title_1;
        protected HtmlInputText t_color_1;
        protected TextBox title_3;
        protected HtmlInputText t_color_3;
        protected FileUpload FileUploadControl;
        protected Button UploadButton;
        protected CheckBox show_logo;
        protected Label StatusLabel;
        protected TextBox default_storage;
        protected TextBox applicationPath;
        protected TextBox siteURL;
        protected TextBox smtpUser;
        protected TextBox hostName;
        protected TextBox userName;
        protected TextBox userPassword;
        protected TextBox smsUser;
        protected TextBox smsPassword;
        protected TextBox smsApi_Id;
        protected TextBox smsBaseURL;
        protected Label Label1;
        protected Button Button1;

        /// <summary>
        /// Runs on every request, before any button click handler, so it decides whether the form
        /// is shown and whether the controls are filled from the file.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registration happens before the session check, so the AjaxPro client script is
            // emitted even when the setup table is hidden.
            Utility.RegisterTypeForAjax(typeof(ep_Setup));
            this.Button1.Text = "";
            // The table is shown only when the session holds exactly this string; otherwise it is
            // hidden and nothing is read from the file.
            if (Session["AjaxControlToolkitDemoStyle"] == null || Session["AjaxControlToolkitDemoStyle"].ToString() != "SETUP_ACCESS_VALUE")
            {
                this.SETUPTABLE.Visible = false;
                return;
            }
            // On a postback the controls already carry what the user typed, and reloading here
            // would overwrite those edits before Button1_Click reads them.
            if (IsPostBack)
            {
                return;
            }

            XmlDocument doc;
            // The file is read from disk rather than through ConfigurationManager, so the form
            // shows what was last saved.
            doc = XmlFile();
            // Settings are looked up only among the direct children of
            // /configuration/applicationSettings.
            XmlNode nodeApp = doc.SelectSingleNode("/configuration/applicationSettings");
            XmlElement node;
            string strNode = "Zenrato.CyleLio.Setup";

            // Each key is the group prefix in strNode, a dot and the field name, so this XPath
            // matches setting[@name='<prefix>.default_storage']. Every listed setting must already
            // exist in the file, because the lookup result is used without a null check.
            node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "default_storage"));
            this.default_storage.Text = node.GetAttribute("value");

            node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "applicationPath"));
            this.applicationPath.Text = node.GetAttribute("value");

            strNode = "Zenrato.CyleLio.MailServer";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smtpUser"));
                this.smtpUser.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "hostName"));
                this.hostName.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "userName"));
                this.userName.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "userPassword"));
                this.userPassword.Text = node.GetAttribute("value");
            }
            strNode = "Zenrato.CyleLio.SMSGateway";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsUser"));
                this.smsUser.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsPassword"));
                this.smsPassword.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsApi_Id"));
                this.smsApi_Id.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsBaseURL"));
                this.smsBaseURL.Text = node.GetAttribute("value");
            }
            strNode = "Zenrato.CyleLio.Interface";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "title_1"));
                this.title_1.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "t_color_1"));
                this.t_color_1.Value = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "title_3"));
                this.title_3.Text = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "t_color_3"));
                this.t_color_3.Value = node.GetAttribute("value");
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "show_logo"));
                // The static Equals inherited from object compares the two strings by value, so
                // only the exact, case-sensitive text "True" checks the box. For example, "true"
                // leaves it unchecked; Button1_Click writes "True" or "False", so values saved by
                // this page read back correctly.
                this.show_logo.Checked = Boolean.Equals((node.GetAttribute("value")).ToString(), "True");
            }
            strNode = "Zenrato.CyleLio.Portale";
            {
                // The "]" is passed as the second argument, so the predicate compares against the
                // bare prefix with no dotted suffix. The site URL is therefore stored under the
                // group name itself.
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}'{1}", strNode, "]"));
                this.siteURL.Text = node.GetAttribute("value");
            }
        }

        /// <summary>
        /// Reads from the appSettings section through ConfigurationManager, not from the
        /// applicationSettings elements the other methods edit, and returns null when the key is
        /// absent.
        /// </summary>
        public static string ReadSetting(string key)
        {
            string result = ConfigurationManager.AppSettings[key];
            return result;
        }
        /// <summary>
        /// An existing setting with this exact name has its value replaced; otherwise a new setting
        /// element is appended. Either way the whole document is saved back to web.config.
        /// </summary>
        public static void WriteSetting(string key, string value)
        {
            try
            {
                XmlDocument doc = XmlFile();

                XmlNode nodeApp = doc.SelectSingleNode("/configuration/applicationSettings");

                if (nodeApp == null)
                    throw new InvalidOperationException("applicationSettings node not found");

                // The key is inserted into the XPath predicate as it stands, so it must be the
                // full dotted name, for example the group prefix, a dot and a field name.
                XmlElement element = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}']", key));
                if (element != null)
                {
                    element.SetAttribute("value", value);
                }
                else
                {
                    // key was not found so create the 'setting' element
                    // and set its 'name' attribute to key and 'value'
                    // attribute to value.
                    XmlElement newElement = doc.CreateElement("setting");

                    newElement.SetAttribute("name", key);
                    newElement.SetAttribute("value", value);
                    nodeApp.AppendChild(newElement);
                }

                doc.Save(ConfigFilePath());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the file, deletes the single setting whose name matches key and saves. A missing
        /// key surfaces as an exception whose message names the key.
        /// </summary>
        public static void RemoveSetting(string key)
        {
            XmlDocument doc = XmlFile();
            XmlNode nodeApp = doc.SelectSingleNode("/configuration/applicationSettings");
            try
            {
                if (nodeApp != null)
                {
                    // When no setting matches, the lookup yields null and this call fails with a
                    // NullReferenceException, which the catch below turns into a missing-key
                    // message.
                    nodeApp.RemoveChild(nodeApp.SelectSingleNode(string.Format("setting[@name='{0}']", key)));
                    doc.Save(ConfigFilePath());
                }
                else
                    throw new InvalidOperationException("applicationSettings node not found");
            }
            catch (NullReferenceException e)
            {
                throw new Exception(string.Format("The key {0} does not exist.", key), e);
            }

        }

        /// <summary>
        /// Every call parses web.config afresh into a new document, so a change takes effect only
        /// when its caller saves that document.
        /// </summary>
        private static XmlDocument XmlFile()
        {
            XmlDocument doc = null;
            try
            {
                doc = new XmlDocument();
                doc.Load(ConfigFilePath());
            }
            catch (FileNotFoundException e)
            {
                // Only a missing file is wrapped with this message; other load errors, such as
                // malformed XML, propagate unchanged.
                throw new Exception("No configuration file found.", e);
            }
            return doc;
        }

        private static string ConfigFilePath()
        {
            // MapPath resolves the name relative to the current request's path, so this points at
            // the web.config beside the page. It needs a live HttpContext and so only works during
            // a request.
            string file = HttpContext.Current.Server.MapPath("web.config");
            return file;
        }

        /// <summary>
        /// Reverses Page_Load: each control's current value is written into the same-named setting
        /// in a newly loaded document, which is then saved in one write.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            Label1.Text = "";
            if (this.siteURL.Text.IndexOf("192.168.0.") >= 0)
            {
                Label1.Text = "Attenzione! ci sono reference a indirizzi di rete locale 'non utilizzabili'! Verifica!";
                return;
            }

            XmlDocument doc;
            doc = XmlFile();
            XmlNode nodeApp = doc.SelectSingleNode("/configuration/applicationSettings");
            XmlElement node;
            // The keys and group prefixes here must stay in step with those in Page_Load, because
            // each lookup expects its setting to exist.
            string strNode = "Zenrato.CyleLio.Setup";

            node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "default_storage"));
            node.SetAttribute("value", this.default_storage.Text);

            node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "applicationPath"));
            node.SetAttribute("value", this.applicationPath.Text);

            strNode = "Zenrato.CyleLio.MailServer";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smtpUser"));
                node.SetAttribute("value", this.smtpUser.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "hostName"));
                node.SetAttribute("value", this.hostName.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "userName"));
                node.SetAttribute("value", this.userName.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "userPassword"));
                node.SetAttribute("value", this.userPassword.Text);
            }
            strNode = "Zenrato.CyleLio.SMSGateway";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsUser"));
                node.SetAttribute("value", this.smsUser.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsPassword"));
                node.SetAttribute("value", this.smsPassword.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsApi_Id"));
                node.SetAttribute("value", this.smsApi_Id.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "smsBaseURL"));
                node.SetAttribute("value", this.smsBaseURL.Text);
            }
            strNode = "Zenrato.CyleLio.Interface";
            {
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "title_1"));
                node.SetAttribute("value", this.title_1.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "t_color_1"));
                node.SetAttribute("value", this.t_color_1.Value);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "title_3"));
                node.SetAttribute("value", this.title_3.Text);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "t_color_3"));
                node.SetAttribute("value", this.t_color_3.Value);
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}.{1}']", strNode, "show_logo"));
                // Writes the exact text that Page_Load compares against, so the checkbox state
                // survives a save and reload.
                node.SetAttribute("value", this.show_logo.Checked ? "True" : "False");
            }
            strNode = "Zenrato.CyleLio.Portale";
            {
                // Uses the same bare-prefix key as Page_Load, with no dotted suffix.
                node = (XmlElement)nodeApp.SelectSingleNode(string.Format("setting[@name='{0}'{1}", strNode, "]"));
                node.SetAttribute("value", this.siteURL.Text);
            }

            // Writing web.config makes ASP.NET restart the application, which takes effect after
            // this response.
            doc.Save(ConfigFilePath());
            // The script block is keyed by type and "setupSaved", so it is emitted at most once
            // per response, and the alert runs when the returned page loads.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "setupSaved", "<script type=\"text/javascript\">alert('Setup saved.');</script>");
        }

        /// <summary>
        /// Does nothing when no file was posted, so the status label keeps its previous text.
        /// </summary>
        protected void UploadButton_Click(object sender, EventArgs e)
        {
            if (FileUploadControl.HasFile)
            {
                try
                {
                    // Keeps only the file-name part of the client-supplied name, so directory
                    // parts of the upload name do not change the target folder.
                    string filename = Path.GetFileName(FileUploadControl.FileName);
                    // Set before saving, so this text stays as the success status and is replaced
                    // only if SaveAs throws.
                    SetLabelText(StatusLabel, "Upload status: base file format");
                    // The file keeps its uploaded name inside the default theme's css folder under
                    // the application root.
                    FileUploadControl.SaveAs(Server.MapPath("~/css/themes/default/" + filename));
                }
                catch (Exception ex)
                {
                    StatusLabel.Text = "Upload status: The file could not be uploaded. The following error occured: " + ex.Message;
                }
            }
        }
        /// <summary>
        /// Assigns the text to whichever label is passed in; UploadButton_Click uses it for the
        /// status label.
        /// </summary>
        internal static void SetLabelText(Label Label, string s)
        {
            Label.Text = s;
        }
    }
}
