/*
 * Renders the main page: it applies look-and-feel settings from the application configuration,
 * looks up the signed-in user and, on first load, decides whether a license panel replaces the
 * document views. The license decision combines the local license object, an online reachability
 * probe, remote checks through the Service object and a user-count limit; ShowLicense plus an
 * early return stops the rest of Page_Load. Page_Load and the click handlers share state through
 * Session keys, most of all USER_SESSION_VAR, EPX_UNAME and EPX_VIEW. EPX_VIEW records which MV
 * view to restore on each postback.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using Telerik.Security;
using LogicNP.CryptoLicensing;
using CyleLio.plikoser;

namespace CyleLio.uc
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registers EpxVar with AjaxPro so that client script on this page can call its server
            // methods.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(EpxVar));
            String validationKey = "LICENSE-VALIDATION-KEY-PLACEHOLDER";
            // Any value other than "y", including a missing setting, blanks the promo area and
            // hides the welcome panel.
            if (ConfigurationManager.AppSettings["EPX_PROMO"] != "y")
            {
                promo.InnerHtml = "&nbsp;";
                left_welcome.Style.Add("display", "none");
                left_welcome.InnerHtml = "";
            }
            EpxDB pDB = new EpxDB();
            // The color settings hold only the digits after the '#', so a setting of 336699
            // becomes "#336699"; a missing setting makes ToString throw.
            title_1.ForeColor = System.Drawing.Color.FromName("#" + ConfigurationManager.AppSettings["EPX_COLOR_CUST"].ToString());
            title_3.ForeColor = System.Drawing.Color.FromName("#" + ConfigurationManager.AppSettings["EPX_COLOR"].ToString());
            // With "y" the logo image replaces title_1; any other value shows title_1 and hides
            // the logo.
            if (ConfigurationManager.AppSettings["EPX_LOGO_DEFAULT"].ToString() == "y")
            {
                Default_Logo.Visible = true;
                title_1.Visible = false;
            }
            else
            {
                Default_Logo.Visible = false;
                title_1.Visible = true;
            }
            Session["EPX_APP"] = "web";
            // SqlText doubles apostrophes so the name can be embedded in the quoted filter text;
            // the result is the user's row, or null when getTable yields no data set.
            DataSet myData = pDB.getTable(EpxVar.USERS_TABLE, "*", EpxVar.USERNAME_FIELD + " = '" + SqlText(Page.User.Identity.Name) + "'", "").retData;
            // Without a user row the account and invitation links are hidden and every license and
            // session step below is skipped.
            if (myData == null)
            {
                Default_Account.Visible = false;
                Default_Invitations.Visible = false;
            }
            else
            {
                Session["EPX_UNAME"] = myData.Tables[EpxVar.USERS_TABLE].Rows[0][EpxVar.USERNAME_FIELD].ToString();
                // The license is evaluated only on the first request; postbacks go straight to the
                // session setup below.
                if (!IsPostBack)
                {
                    bool online = false;
                    CryptoLicense license = new CryptoLicense(ConfigurationManager.AppSettings["EPX_LICENSE_ID"].ToString(), validationKey);
                    if (license.Status == LicenseStatus.Valid)
                    {
                        try
                        {
                            // Reachability probe: only an HTTP 200 within the 2000 ms timeout sets
                            // online, and any exception leaves it false.
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://licensing.example/");
                            request.Timeout = 2000;
                            request.Credentials = CredentialCache.DefaultNetworkCredentials;
                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            if (response.StatusCode == HttpStatusCode.OK)
                                online = true;
                        }
                        catch (Exception)
                        {
                        }
                        // Any exception in these checks, including a non-numeric user count in
                        // Convert.ToInt32, is swallowed, and the status test below decides alone.
                        try
                        {
                            String userCount = pDB.getUserCount(Session["EPX_UNAME"].ToString());
                            String machineCode = license.GetLocalMachineCodeAsString();
                            Service licService = new Service();
                            String reply = "";
                            // The upgrade check runs only when the features equal exactly Feature4
                            // and the probe succeeded; "invalid" or "expired" shows the license
                            // panel and ends the load.
                            if (license.HasFeatures && (license.Features == LicenseFeatures.Feature4) && online)
                            {
                                reply = licService.chkupg(ConfigurationManager.AppSettings["EPX_LICENSE_ID"].ToString(), machineCode);
                                if (reply == "invalid")
                                {
                                    ShowLicense();
                                    return;
                                }
                                if (reply == "expired")
                                {
                                    ShowLicense();
                                    return;
                                }
                            }
                            short maxUsers = license.NumberOfUsers;
                            // For Feature4 licenses the stored user number is mapped to a limit:
                            // 10 gives 20, 30 or 40 give 50, and 50, 80 or 90 give 100. The four
                            // largest listed values give 9999, and any other value, e.g. 25, gives
                            // 5.
                            if (license.Features == LicenseFeatures.Feature4)
                            {
                                switch (maxUsers)
                                {
                                    case 10: maxUsers = 20; break;
                                    case 30:
                                    case 40: maxUsers = 50; break;
                                    case 50:
                                    case 80:
                                    case 90: maxUsers = 100; break;
                                    case 910:
                                    case 920:
                                    case 950:
                                    case 10000: maxUsers = 9999; break;
                                    default: maxUsers = 5; break;
                                }
                            }
                            // Only a count strictly above the limit blocks, so 20 users pass a
                            // limit of 20 and 21 do not.
                            if (Convert.ToInt32(userCount) > maxUsers)
                            {
                                ShowLicense();
                                return;
                            }
                            if (license.HasMaxUsageDays)
                            {
                                try
                                {
                                    reply = licService.chktri(ConfigurationManager.AppSettings["EPX_LICENSE_ID"].ToString(), machineCode);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // Licenses with neither a usage-day limit nor features are checked
                            // remotely with the license ID stripped of CR and LF; an "invalid"
                            // reply blocks, and a failed call is ignored.
                            if (!(license.HasMaxUsageDays || license.HasFeatures))
                            {
                                try
                                {
                                    String licenseCode = ConfigurationManager.AppSettings["EPX_LICENSE_ID"].ToString();
                                    licenseCode = licenseCode.Replace("\r", "");
                                    licenseCode = licenseCode.Replace("\n", "");
                                    reply = licService.chklic(licenseCode, machineCode);
                                    if (reply == "invalid")
                                    {
                                        ShowLicense();
                                        return;
                                    }
                                    online = true;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A valid license hides the panel. Any status other than UsageDaysExceeded
                    // blocks. An exceeded trial still lets the admin in, and other users get in
                    // only while the user count is at most 1.
                    if (license.Status == LicenseStatus.Valid)
                    {
                        lic.Visible = false;
                        frlic.Attributes.Add(EpxVar.CSS_CLASS, "");
                    }
                    else if (license.Status != LicenseStatus.UsageDaysExceeded)
                    {
                        ShowLicense();
                        return;
                    }
                    else if (Session["EPX_UNAME"].ToString() == EpxVar.ADMIN_UNAME)
                    {
                        lic.Visible = false;
                        frlic.Attributes.Add(EpxVar.CSS_CLASS, "");
                    }
                    else
                    {
                        String userCount = pDB.getUserCount(Session["EPX_UNAME"].ToString());
                        if (Convert.ToInt32(userCount) > 1)
                        {
                            ShowLicense();
                            return;
                        }
                        lic.Visible = false;
                        frlic.Attributes.Add(EpxVar.CSS_CLASS, "");
                    }
                }
                // Reached only after the license checks passed or on a postback, which is what
                // makes USER_SESSION_VAR non-empty.
                Session[EpxVar.USER_SESSION_VAR] = myData.Tables[EpxVar.USERS_TABLE].Rows[0][EpxVar.USERNAME_FIELD].ToString();
                Session["EPX_PREF"] = myData.Tables[EpxVar.USERS_TABLE].Rows[0][EpxVar.USR_PREF1_FIELD].ToString();
                // A known user sees view 1 and the document trees, the account controls and the
                // public/private switch.
                MV.ActiveViewIndex = 1;
                DocTree.Visible = true;
                cbpreview.Visible = true;
                Label1.Visible = true;
                DocTreePublic.Visible = true;
                Default_Account.Disabled = false;
                Default_Invitations.Disabled = false;
                Default_Help.Visible = true;
                Default_Private.Enabled = true;
                Default_Public.Enabled = true;
                left_welcome.Visible = false;
                Default_Login.Visible = true;
                // The shared public account gets the setup area instead of the private tree. On
                // first load the public container is preselected by calling its click handler
                // directly.
                if ((Session[EpxVar.USER_SESSION_VAR].ToString() == EpxVar.PUBLIC_UNAME) && (Session["EPX_UNAME"].ToString() == EpxVar.PUBLIC_UNAME))
                {
                    Default_Setup.Disabled = false;
                    DocTree.Visible = false;
                    setupcontainer.Visible = true;
                    Default_Private.Visible = false;
                    if (!IsPostBack)
                        Default_Public_Click(this, null);
                }
            }
            // The filter "1=1" matches every row, and the first admin row's name is stored.
            DataSet settingsData = pDB.getTable(EpxVar.ADMINS_TABLE, EpxVar.USERNAME_FIELD, "1=1", "").retData;
            if (settingsData != null)
                Session["EPX_ADMIN"] = settingsData.Tables[EpxVar.ADMINS_TABLE].Rows[0][EpxVar.USERNAME_FIELD].ToString();
            if (!IsPostBack)
            {
                // Each first load starts at view 0 unless an EPX_SETUP session value exists, which
                // forces view 3.
                Session["EPX_VIEW"] = "0";
                if (Session["EPX_SETUP"] != null)
                {
                    MV.ActiveViewIndex = 3;
                    Session["EPX_VIEW"] = "3";
                }
                String userName = "";
                // Without a stored session user, the authenticated name is used. Otherwise the
                // session user wins and also overwrites EPX_UNAME.
                if ((Session[EpxVar.USER_SESSION_VAR] == null) || (Session[EpxVar.USER_SESSION_VAR].ToString() == ""))
                {
                    myData = pDB.getTable(EpxVar.USERS_TABLE, "*", EpxVar.USERNAME_FIELD + " = '" + SqlText(Page.User.Identity.Name) + "'", "").retData;
                    userName = Page.User.Identity.Name;
                }
                else
                {
                    myData = pDB.getTable(EpxVar.USERS_TABLE, "*", EpxVar.USERNAME_FIELD + " = '" + SqlText(Session[EpxVar.USER_SESSION_VAR].ToString()) + "'", "").retData;
                    userName = Session[EpxVar.USER_SESSION_VAR].ToString();
                    Session["EPX_UNAME"] = Session[EpxVar.USER_SESSION_VAR].ToString();
                }
                // The Rows.Count test keeps an empty result from throwing; owner and viewer both
                // start as the current user, and EPX_LAST_USER and EPX_LAST_PREF snapshot the
                // current values.
                if ((myData != null) && (myData.Tables[EpxVar.USERS_TABLE].Rows.Count > 0))
                {
                    Session["EPX_PREF2"] = myData.Tables[EpxVar.USERS_TABLE].Rows[0][EpxVar.USR_PREF2_FIELD].ToString();
                    Session["EPX_PREF3"] = myData.Tables[EpxVar.USERS_TABLE].Rows[0][EpxVar.USR_PREF3_FIELD].ToString();
                    Session["EPX_OWNER"] = userName;
                    Session["EPX_VIEWER"] = userName;
                    Session["EPX_LAST_USER"] = Session["EPX_UNAME"];
                    Session["EPX_LAST_PREF"] = Session["EPX_PREF"];
                }
                // Ensures later ToString calls on this key see an empty string rather than null.
                if (Session[EpxVar.USER_SESSION_VAR] == null)
                    Session[EpxVar.USER_SESSION_VAR] = "";
            }
            else
            {
                // On postback the view stored in EPX_VIEW is restored; "0" leaves the index set
                // earlier. A missing key makes ToString throw, and the catch then resets both to
                // 0.
                try
                {
                    if (Session["EPX_VIEW"].ToString() == "1")
                        MV.ActiveViewIndex = 1;
                    if (Session["EPX_VIEW"].ToString() == "2")
                        MV.ActiveViewIndex = 2;
                    if (Session["EPX_VIEW"].ToString() == "3")
                        MV.ActiveViewIndex = 3;
                }
                catch (Exception)
                {
                    Session["EPX_VIEW"] = "0";
                    MV.ActiveViewIndex = 0;
                }
            }
        }
        /// <summary>
        /// Clearing USER_SESSION_VAR keeps the user unresolved for the rest of the session, and
        /// hiding DocLogi removes the login area while the license panel is shown.
        /// </summary>
        private void ShowLicense()
        {
            Session[EpxVar.USER_SESSION_VAR] = "";
            lic.Visible = true;
            frlic.Attributes.Add(EpxVar.CSS_CLASS, EpxVar.ASHOW_CLASS);
            DocLogi.Visible = false;
        }
        /// <summary>
        /// Doubles each apostrophe, so O'Neil becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static String SqlText(String value)
        {
            return (value == null) ? "" : value.Replace("'", "''");
        }
    	/// <summary>
    	/// Clears the user keys and resets the view before redirecting; Redirect with true ends the
    	/// current response, so nothing after it runs.
    	/// </summary>
    	protected void LoginStatus1_LoggedOut(Object sender, EventArgs e)
        {
            Session[EpxVar.USER_SESSION_VAR] = null;
            Session["EPX_UNAME"] = null;
            Session["EPX_VIEW"] = "0";
            Response.BufferOutput = true;
            Response.Redirect("Default.aspx", true);
        }
        /// <summary>
        /// Clears the session user before the logout itself, so no handler in this request still
        /// sees the old name.
        /// </summary>
        protected void Default_Login_LoggingOut(object sender, LoginCancelEventArgs e)
        {
            Session[EpxVar.USER_SESSION_VAR] = null;
        }
        /// <summary>
        /// Shows the public container, hides the private one and highlights the public button;
        /// Default_Private_Click is its mirror image.
        /// </summary>
        protected void Default_Public_Click(object sender, EventArgs e)
        {
            DocConPublic.Visible = true;
            DocCon.Visible = false;
            Default_Public.BackColor = System.Drawing.Color.YellowGreen;
            Default_Private.BackColor = System.Drawing.Color.Transparent;
        }
        protected void Default_Private_Click(object sender, EventArgs e)
        {
            DocConPublic.Visible = false;
            DocCon.Visible = true;
            Default_Public.BackColor = System.Drawing.Color.Transparent;
            Default_Private.BackColor = System.Drawing.Color.YellowGreen;
        }
        protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
        {
            // Each control is found by ID inside DocCon, DocConPublic or Login1 in DocLogi; an
            // unmatched ID yields null, and the Text or Value assignment then throws.
            Session[EpxVar.USER_SESSION_VAR] = ""; //clear user
            ((System.Web.UI.WebControls.TextBox)(DocCon.FindControl(EpxVar.USERNAME_FIELD))).Text = "2359";
            ((System.Web.UI.WebControls.TextBox)(DocConPublic.FindControl(EpxVar.USERNAME_FIELD))).Text = "pub";
            ((System.Web.UI.WebControls.Button)(DocLogi.FindControl("Login1").FindControl(EpxVar.LOGIN_BUTTON))).Text = EpxVar.LOGIN_TEXT;
            ((System.Web.UI.HtmlControls.HtmlInputButton)(DocLogi.FindControl("Login1").FindControl(EpxVar.LOGIN_HBUTTON))).Value = "login";
            ((System.Web.UI.WebControls.Button)(DocLogi.FindControl("Login1").FindControl("CancelButton"))).Text = "Cancel";
            Default_Private.Text = "Private";
            Default_Public.Text = "Public";
        }
        protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
        {
            // Storing "2" makes the postback branch of Page_Load show view 2 on the next request.
            Session["EPX_VIEW"] = "2";
            ((System.Web.UI.WebControls.TextBox)(DocCon.FindControl(EpxVar.PASSWORD_FIELD))).Text = "0000";
            ((System.Web.UI.WebControls.TextBox)(DocConPublic.FindControl(EpxVar.PASSWORD_FIELD))).Text = "0000";
            ((System.Web.UI.WebControls.Button)(DocLogi.FindControl("Login1").FindControl(EpxVar.LOGIN_BUTTON))).Text = EpxVar.LOGOUT_TEXT;
            ((System.Web.UI.HtmlControls.HtmlInputButton)(DocLogi.FindControl("Login1").FindControl(EpxVar.LOGIN_HBUTTON))).Value = "logout";
            ((System.Web.UI.WebControls.Button)(DocLogi.FindControl("Login1").FindControl("CancelButton"))).Text = "Cancel";
            Default_Private.Text = "Private";
            Default_Public.Text = "Public";
        }
        /// <summary>
        /// Static page method callable from client script; it returns the server's local time in
        /// the current culture's default format.
        /// </summary>
        [WebMethod]
        public static string GetDate()
        {
            return System.DateTime.Now.ToString();
        }
        /// <summary>
        /// Clears the session user and shows the rlic panel, giving rfrlic the hide class.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            Session[EpxVar.USER_SESSION_VAR] = "";
            rlic.Visible = true;
            rfrlic.Attributes.Add(EpxVar.CSS_CLASS, EpxVar.AHIDE_CLASS);
        }
    }
}
