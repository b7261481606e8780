/*
 * Lets a signed-in user replace the license registration code stored under the Company key in the
 * site's web.config. Page_Load picks a message from the w query value and, on first load, fills
 * the text box with the stored code read straight from the file. Button1_Click checks both the
 * entered code and the stored one with CryptoLicense, decides from their features and user counts
 * whether the change is allowed, and writes the new code back into the file. The settings helpers
 * all work on one file: OpenSettingsFile loads the path that GetCurrentSettingsPath maps for the
 * current request, and the writers save back to that same path.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxPro;
using System.Xml;
using System.IO;
using LogicNP.CryptoLicensing;

namespace CyleLio
{
    [AjaxNamespace("ep_License")]
    public partial class ep_License : System.Web.UI.Page
    {
        /// <summary>
        /// Besides LicenseStatus.Valid, this is the only status of the stored license that lets
        /// Button1_Click go on.
        /// </summary>
        private const LicenseStatus AcceptedStatus = (LicenseStatus)128;

        protected void Page_Load(object sender, EventArgs e)
        {
	    AjaxPro.Utility.RegisterTypeForAjax(typeof(ep_License));
	    Button1.Text = "Send license";

	    // Without a session user the setup table is hidden and the method returns, so no message
	    // is set and the text box is not filled.
	    if(Session["User"] == null)
	    {
		SETUPTABLE.Visible = false;
		return;
	    }

	    // Only the values "ex" and "new" change Label1; any other value leaves its markup text as
	    // it is.
	    if(Request.QueryString["w"] != null)
	    {
		if(Request.QueryString["w"] == "ex")
		{
		    Label1.Text = "Your license has expired. Please enter a new registration code below.";
		}

		if(Request.QueryString["w"] == "new")
		{
		    Label1.Text = "To renew your subscription or acquire a license key for another plan for a year ahead, please send us your current Registration Code and MachineCode and we will contact you to issue a new license pertaining to the new plan within short.<br>Thank you for being a loyal client of Northwind.";
		}
	    }

            // Filling only on the first request keeps a posted-back code from being overwritten
            // before Button1_Click reads reg_code.Text.
            if(!IsPostBack)
            {
                XmlDocument doc = OpenSettingsFile();
                XmlNode node = doc.SelectSingleNode("/configuration/appSettings");
                string att = string.Format("//add[@key='{0}']", "Company");
                XmlElement nb = (XmlElement)node.SelectSingleNode(att);
		reg_code.Text = nb.GetAttribute("value");
            }

        }

        #region Program settings

        /// <summary>
        /// Reads setting from configuration file
        /// </summary>
        /// <param name="key">unique key identifying setting</param>
        /// <returns></returns>
        public static string ReadSetting(string key)
        {
            // Goes through ConfigurationManager rather than the file on disk, and returns null
            // when the key is absent.
            string result = System.Configuration.ConfigurationManager.AppSettings[key];
            return result;
        }

        /// <summary>
        /// Writes setting to configuration file. Key need not exist in the file -
        ///	the setting is added if needed.
        /// </summary>
        /// <param name="key">unique key identifying setting</param>
        /// <param name="value">value to write</param>
        public static void WriteSetting(string key, string value)
        {
            XmlDocument doc = OpenSettingsFile();
            XmlNode node = doc.SelectSingleNode("/Settings");
            if (node == null)
                throw new InvalidOperationException("Settings node not found in config file.");

            try
            {
                // The leading // searches the whole document, so the first add element with this
                // key anywhere in the file is matched.
                XmlElement elem = (XmlElement)node.SelectSingleNode(string.Format("//add[@key='{0}']", key));
                if (elem != null)
                {
                    // Setting already exists - update value
                    elem.SetAttribute("value", value);
                }
                else
                {
                    // New setting - create and add node!
                    elem = doc.CreateElement("add");
                    elem.SetAttribute("key", key);
                    elem.SetAttribute("value", value);
                    node.AppendChild(elem);
                }
                // Saving rewrites the whole file at the mapped path, including any other changes
                // made to doc.
                doc.Save(GetCurrentSettingsPath());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Removes setting from configuration file.
        /// </summary>
        /// <param name="key">unique key identifying setting</param>
        public static void RemoveSetting(string key)
        {
            XmlDocument doc = OpenSettingsFile();
            XmlNode node = doc.SelectSingleNode("/Settings");
            if (node == null)
                throw new InvalidOperationException("Settings node not found in app config.");

            try
            {
                XmlNode delNode = node.SelectSingleNode(string.Format("//add[@key='{0}']", key));
                node.RemoveChild(delNode);
                doc.Save(GetCurrentSettingsPath());
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException during removal is rethrown as a general exception that
                // names the key.
                throw new Exception(String.Format("The key {0} does not exist.", key), e);
            }
        }

        /// <summary>
        /// Opens configuration file and prepares it for manipulation.
        /// </summary>
        /// <returns>XmlDocument describing application's configuration</returns>
        private static XmlDocument OpenSettingsFile()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the file are not
            // fetched while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(GetCurrentSettingsPath());
            }
            catch (FileNotFoundException e)
            {
                throw new Exception("No configuration file found.", e);
            }
            return doc;
        }

        /// <summary>
        /// Returns name of currently used configuration file.
        /// </summary>
        /// <returns>Filename</returns>
        private static string GetCurrentSettingsPath()
        {
            // MapPath resolves the name relative to the current request, so this needs
            // HttpContext.Current and works only during a request.
            string settingsPath = System.Web.HttpContext.Current.Server.MapPath("web.config");
            return settingsPath;
        }

        #endregion

        /// <summary>
        /// handles click on install button
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
	    XmlDocument doc = OpenSettingsFile();
	    XmlNode node = doc.SelectSingleNode("/configuration/appSettings");
	    string att = "Company";
	    XmlElement nb = (XmlElement)node.SelectSingleNode(string.Format("//add[@key='{0}']", att));
	    string storedCode = nb.GetAttribute("value");

	    string validationKey = "<validation-key>";
	    // The stored license comes from ConfigurationManager, while storedCode and nb come from
	    // the file on disk; nb is the element that gets updated.
	    CryptoLicense current = new CryptoLicense(System.Configuration.ConfigurationManager.AppSettings["Company"].ToString(), validationKey);
	    CryptoLicense cl = new CryptoLicense(reg_code.Text, validationKey);

	    // An invalid new code is reported; an unusable stored license, checked below, ends the
	    // method with no message.
	    if (cl.Status != LicenseStatus.Valid)
	    {
		Label2.Text = "Invalid license key.";
		return;
	    }

	    string plan = "A";

	    if (current.Status != LicenseStatus.Valid && current.Status != AcceptedStatus)
		return;

	    // Any exception from reading the machine code or creating the service client is swallowed,
	    // so the update goes on.
	    try
	    {
		String machineCode = current.GetLocalMachineCodeAsString();
		CyleLio.plikoser.Service client = new CyleLio.plikoser.Service();
	    }
	    catch(Exception)
	    {
	    }

	    int currentUsers = current.NumberOfUsers;
	    int newUsers = cl.NumberOfUsers;
	    string script = "";

	    // Plan checks apply only when the new license has features and the stored one has none; if
	    // both have features, no branch runs and nothing is saved or shown.
	    if (cl.HasFeatures && !current.HasFeatures)
	    {
		// Any feature set other than exactly Feature4 leaves plan at "A", and the license is
		// rejected.
		if (cl.Features == LicenseFeatures.Feature4)
		{
		    int users = currentUsers;
		    // For example, with 10 current users and 40 new users the plan is "D" and the code is
		    // saved; with 20 current and 50 new, plan stays "A" and it is rejected. A current
		    // count of 9999 also stays "A", and any other count over 20 except 50 and 100 gives
		    // "M".
		    if (users > 20)
		    {
			if (users == 50)
			{
			    if (newUsers == 50) plan = "J";
			    if (newUsers == 950) plan = "K";
			}
			else if (users == 100)
			{
			    if (newUsers == 1000) plan = "L";
			}
			else if (users != 9999)
			{
			    plan = "M";
			}
		    }
		    else if (users == 5)
		    {
			// With 5 current users the plan is "B" whatever the new user count.
			plan = "B";
		    }
		    else if (users == 10)
		    {
			if (newUsers == 10) plan = "C";
			if (newUsers == 40) plan = "D";
			if (newUsers == 90) plan = "E";
			if (newUsers == 910) plan = "F";
		    }
		    else if (users == 20)
		    {
			if (newUsers == 30) plan = "G";
			if (newUsers == 80) plan = "H";
			if (newUsers == 920) plan = "I";
		    }
		    else
		    {
			plan = "M";
		    }
		}

		// "A" means no mapping matched and "M" marks an unlisted count; every other letter is
		// accepted.
		if (plan != "A" && plan != "M")
		{
		    nb.SetAttribute("value", reg_code.Text);
		    // The new code replaces the Company value in the file on disk, and the alert tells the
		    // user it worked.
		    doc.Save(GetCurrentSettingsPath());
		    script = "alert('Your license has been updated successfully.');";
		    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "info", script, true);
		}

		if (plan == "A" || plan == "M")
		{
		    Label2.Text = "This license is not accepted.";
		}
	    }
	    else if (!cl.HasFeatures && current.HasFeatures)
	    {
		// Going from a featured license to one without features is accepted without any user-count
		// check.
		nb.SetAttribute("value", reg_code.Text);
		doc.Save(GetCurrentSettingsPath());
		script = "alert('Your license has been updated successfully.');";
		this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "info", script, true);
	    }
	    else if (!cl.HasFeatures && !current.HasFeatures)
	    {
		// When neither license has features, the new code is always saved.
		nb.SetAttribute("value", reg_code.Text);
		doc.Save(GetCurrentSettingsPath());
		script = "alert('Your license has been updated successfully.');";
		this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "info", script, true);
	    }
	}

        protected void Button2_Click(object sender, EventArgs e)
        {
	    string script = "alert('Please contact us to renew your license.');";
	    // This only shows an alert; no license data is read or changed.
	    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "renw", script, true);
        }
    }
}
