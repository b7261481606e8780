/*
 * Runs ASP.NET membership operations against a user table reached through CalbelorDB, building
 * filter and value strings from caller input quoted by SqlEscape. Lookups call getTable with a
 * query key such as GET_PW, GET_USER, VAL_USER or CNT_USER, then read either the "User" table of
 * the returned DataSet or its retMsg text. Writes call updTable or setTable and inspect retMsg.
 * CreateUser checks for duplicates, inserts the row, mails an HTML activation message built from a
 * template file and returns a fresh GetUser lookup, while GetPassword mails the stored password
 * through a second template. Initialize must run first, because it sets eventSource, which becomes
 * the provider name of each MembershipUser built here.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Data;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Web.Configuration;
using System.Net.Mail;
using System.Net.Configuration;
using System.IO;

/// <summary>
/// Summary description for CustomMembershipProvider
/// </summary>
public class CustomMembershipProvider : MembershipProvider
{

    /// <summary>
    /// Provider name recorded by Initialize and passed as the provider name of each MembershipUser
    /// created in GetUser and GetAllUsers; it stays null until Initialize runs.
    /// </summary>
    private string eventSource;

    public CustomMembershipProvider()
    {
    }

    /// <summary>
    /// Falls back to the name CustomMembershipProvider when none is given and fills in a default
    /// description before handing both to the base class.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
        if (config == null)
            throw new ArgumentNullException("config");

        if (name == null || name.Length == 0)
            name = "CustomMembershipProvider";

        eventSource = name;

        if (string.IsNullOrEmpty(config["description"]))
        {
            // Remove comes before Add so that a key present with an empty value is replaced, since
            // NameValueCollection.Add would otherwise append a second value under the same key.
            config.Remove("description");
            config.Add("description", "Custom MembershipProvider by Pat Example");
        }
            
        base.Initialize(name, config);
    }

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
    /// O'Neil becomes O''Neil. Null passes through, and concatenating null adds nothing, so a null
    /// value ends up as the empty literal ''.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #region Properties


    public override string ApplicationName
    {
        get
        {
            throw new Exception("Not Implemented");
        }

        set
        {
            throw new Exception("Not Impemenented");
        }
    }

    public override bool EnablePasswordReset
    {
        get { throw new Exception("Not Implemented"); }
    }

    public override bool EnablePasswordRetrieval
    {
        get
        {
            // Reports true, in line with GetPassword, which sends the stored password by mail.
            return true;
        }
    }

    public override bool RequiresQuestionAndAnswer
    {
        get
        {
            // Reports false, and CreateUser accepts an empty or null question.
            return false;
        }
    }

    public override bool RequiresUniqueEmail
    {
        get { throw new Exception("Not Implemented"); }
    }

    public override int MaxInvalidPasswordAttempts
    {
        get { throw new Exception("Not Implemented"); }
    }

    public override int PasswordAttemptWindow
    {
        get { throw new Exception("Not Implemented"); }
    }

    public override MembershipPasswordFormat PasswordFormat
    {
        get { throw new Exception("Not Implemented"); }
    }

    public override int MinRequiredNonAlphanumericCharacters
    {
        get
        {
            int result = 0;
            return result;
        }
    }

    public override int MinRequiredPasswordLength
    {
        get
        {
            // Fixed at 7; the value is only reported here, and CreateUser and ChangePassword store
            // the password as given without checking its length.
            int result = 7;
            return result;
        }
    }

    public override string PasswordStrengthRegularExpression
    {
        get { throw new Exception("Not Implemented"); }
    }

    #endregion

    /// <summary>
    /// Reads the stored password with GET_PW, compares it with oldPassword and, on a match, writes
    /// newPassword with updTable. Returns false on a mismatch, on an updTable reply starting with
    /// ERR, when no DataSet comes back, or when any step throws; an empty result makes Rows[0]
    /// throw, and the catch turns that into false.
    /// </summary>
    public override bool ChangePassword(string username, string oldPassword, string newPassword)
    {
        bool result;
        DataSet dsDBData;    // Name, PW

        CalbelorDB db = new CalbelorDB();

        try
        {
            dsDBData = null;

            dsDBData = db.getTable("User", "GET_PW", "AND NAME1='" + SqlEscape(username) + "'", "").retData;
            if (dsDBData != null)
            {
                if ((dsDBData.Tables["User"]).Rows.Count >= 0)
                {
                    // Plain ordinal, case-sensitive comparison of the stored PW1 text with the
                    // supplied old password.
                    if (oldPassword != dsDBData.Tables["User"].Rows[0]["PW1"].ToString())
                    {
                        result = false;
                        return result;
                    }

                    // Sets PW1 only on the row whose NAME1 matches; success is judged by the reply
                    // text not starting with ERR.
                    string retMsg = db.updTable("User", "PW1='" + SqlEscape(newPassword) + "'", "NAME1='" + SqlEscape(username) + "'", "").retMsg;
                    if (retMsg.StartsWith("ERR"))
                    {
                        result = false;
                        return result;
                    }
                }
            }

            // Reached after a successful update or when no DataSet came back, so true here means a
            // DataSet was returned.
            result = dsDBData != null;
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }

    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
    {
        throw new Exception("Not Implemented");
    }

    /// <summary>
    /// Returns null with status set whenever the user is not created; otherwise it returns the
    /// GetUser lookup, whether or not the activation mail was sent.
    /// </summary>
    public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
    {
        //Insert New User.

        MembershipUser result;

        result = null;
        status = MembershipCreateStatus.Success;

        CalbelorDB db = new CalbelorDB();
        string retMsg = "";

        // Check User.

        try
        {
            // CNT_USER answers with a count in retMsg, and "1" means the name is taken. The
            // assignment keeps the reply so the check after the try can still read it.
            if ((retMsg = db.getTable("User", "CNT_USER", "AND NAME1='" + SqlEscape(username) + "'", "").retMsg) == "1")
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return result;
            }

            // Same check on EMAIL1; when it answers "0", retMsg keeps "0" and the code falls
            // through to the insert.
            if ((retMsg = db.getTable("User", "CNT_USER", " AND EMAIL1='" + SqlEscape(email) + "'", "").retMsg) == "1")
            {
                status = MembershipCreateStatus.DuplicateEmail;
                return result;
            }

        }
        catch (Exception ex)
        {
            // Sets UserRejected and rethrows, so a failed lookup reaches the caller as an
            // exception instead of a status.
            status = MembershipCreateStatus.UserRejected;
            throw ex;
        }

        // Only an exact "0" from the email count lets the insert run; any other reply, such as "2"
        // or an error text, gives ProviderError.
        if (retMsg != "0")
        {
            status = MembershipCreateStatus.ProviderError;
            return result;
        }

        // Insert User.
        if (passwordQuestion == null || passwordQuestion == "")
        {
            // The first value is passwordAnswer when there is no question and passwordQuestion
            // otherwise, followed by name, password and email. The two conditions are complements,
            // so exactly one insert runs.
            retMsg = db.setTable("User", "'" + SqlEscape(passwordAnswer) + "','"
                + SqlEscape(username) + "','"
                + SqlEscape(password) + "','"
                + SqlEscape(email) + "'").retMsg;
        }

        if (passwordQuestion != null && passwordQuestion != "")
        {
            retMsg = db.setTable("User", "'" + SqlEscape(passwordQuestion) + "','"
                + SqlEscape(username) + "','"
                + SqlEscape(password) + "','"
                + SqlEscape(email) + "'").retMsg;
        }

        // setTable signals success with "Y"; any other reply returns null with ProviderError.
        if (retMsg != "Y")
        {
            status = MembershipCreateStatus.ProviderError;
            return result;
        }

        try
        {
            DataSet dsDBData;

            // Get UserKey
            dsDBData = (db.getTable("User", "GET_KEY", "AND NAME1='" + SqlEscape(username) + "'", "")).retData;

            // Mail is built only when GET_KEY returns a row, and that row's KEY1 becomes the
            // activation link parameter.
            if (dsDBData != null && (dsDBData.Tables["User"]).Rows.Count > 0)
            {

                #region SMTP 발송

                // Init Code.
                string fromAddress = ConfigurationManager.AppSettings["SMTP.EMAIL.POSTMASTER"].ToString();
                // A missing setting makes ToString throw, and the empty catch below swallows it,
                // so the user is still returned without a mail being sent.
                string siteUrl = ConfigurationManager.AppSettings["SITEURL.MAIN"].ToString();

                // Send Email.
                SmtpClient smtp = new SmtpClient();
                // Mail Setting
                MailMessage message = new MailMessage();

                // From
                message.From = new MailAddress(fromAddress);

                message.Subject = "회원가입 인증메일입니다 : " + dsDBData.Tables["User"].Rows[0]["NAME1"].ToString();

                // To
                message.To.Add(email);

                message.Headers.Add("X-Mailer", "Membership");
                message.IsBodyHtml = true;

                if (siteUrl.IndexOf("http://") < 0 && siteUrl.IndexOf("https://") < 0)
                {
                    siteUrl = "http://" + siteUrl;
                }

                string linkText = "인증";
                string mailBody = "<a href=\"" + siteUrl + "/Default.aspx?XX=" + dsDBData.Tables["User"].Rows[0]["KEY1"].ToString() + "\">" + linkText + "</a>";

                // A null question also passes this test, so the question line is added unless the
                // question is exactly the empty string.
                if (passwordQuestion != "")
                {
                    mailBody = mailBody + "<br/>Password Question : " + dsDBData.Tables["User"].Rows[0]["QUESTION1"].ToString() + "<br/>";
                }

                // The body ends with the password exactly as entered.
                mailBody = mailBody + "<br/>Password : " + password + "<br/>";

                // The template path is the SERVER_ROOT setting plus a fixed relative path, and the
                // file is read line by line.
                StreamReader htmlData = File.OpenText(ConfigurationManager.AppSettings["SERVER_ROOT"] + "/calbelorAdmin_c/mail/mail00-00.htm");

                string htmlTemp = null;
                string htmldata = null;

                while ((htmlTemp = htmlData.ReadLine()) != null)
                {
                    // IndexOf > 0 skips a marker at column 0, so a line that starts with XX is
                    // left as it is; otherwise Replace changes every occurrence on the line.
                    if (htmlTemp.IndexOf("XX", 0) > 0)
                    {
                        htmlTemp = htmlTemp.Replace("XX", mailBody);
                    }

                    // The literal http//: is swapped for the DIRECT.HTTP setting, and so is
                    // SITEDOMAIN below.
                    if (htmlTemp.IndexOf("http//:", 0) > 0)
                    {
                        htmlTemp = htmlTemp.Replace("http//:", ConfigurationManager.AppSettings["DIRECT.HTTP"].ToString());
                    }

                    if (htmlTemp.IndexOf("SITEDOMAIN", 0) > 0)
                    {
                        htmlTemp = htmlTemp.Replace("SITEDOMAIN", ConfigurationManager.AppSettings["DIRECT.HTTP"].ToString());
                    }

                    // ReadLine drops line breaks and they are not added back, so the body is one
                    // continuous string; because null plus a string yields that string, the first
                    // line starts the text.
                    htmldata += htmlTemp;
                }

                htmlData.Close();

                // 메일 BODY 내용
                message.Body = htmldata;

                // Send
                smtp.Send(message);

                #endregion
            }
        }
        catch (Exception)
        {
        }

        // The returned user comes from a fresh lookup, so its key and email are the values stored
        // in the table.
        return GetUser(username, false);
    }

    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
        throw new Exception("Not Implemented");
    }

    public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
        throw new System.Exception("Not Implemented");
    }

    public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
        throw new System.Exception("Not Implemented");
    }

    /// <summary>
    /// Loads every row with GET_ALL and ignores pageIndex and pageSize, so totalRecords ends up
    /// equal to the row count. Each user gets KEY1 as provider key, an empty question and comment,
    /// approved and not locked, and DateTime.Now for all five dates.
    /// </summary>
    public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
    {

        MembershipUserCollection result;

        totalRecords = 0;

        result = new MembershipUserCollection();

        try
        {
            DataSet dsDBData;
            int iLoop;

            CalbelorDB db = new CalbelorDB();

            dsDBData = (db.getTable("User", "GET_ALL", "", "")).retData;

            MembershipUser mu;

            if (dsDBData != null)
            {
                for (iLoop = 0; iLoop < (dsDBData.Tables["User"]).Rows.Count; iLoop++)
                {
                    totalRecords += 1;

                    mu = new MembershipUser(eventSource,
                        (dsDBData.Tables["User"]).Rows[iLoop]["NAME1"].ToString(),
                        (dsDBData.Tables["User"]).Rows[iLoop]["KEY1"].ToString(),
                        (dsDBData.Tables["User"]).Rows[iLoop]["EMAIL1"].ToString(),
                        "",
                        "",
                        true,
                        false,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now);

                    result.Add(mu);
                }
            }
        }
        catch (Exception exInOpen)
        {
            throw exInOpen;
        }

        return result;
    }

    /// <summary>
    /// Builds the user from the first row matching NAME1, in the same way as GetAllUsers; returns
    /// null when no row matches, and userIsOnline is not used.
    /// </summary>
    public override MembershipUser GetUser(string username, bool userIsOnline)
    {
        MembershipUser result;

        result = null;

        try
        {
            CalbelorDB db = new CalbelorDB();
            DataSet dsDBData;

            dsDBData = (db.getTable("User", "GET_USER", "AND NAME1='" + SqlEscape(username) + "'", "")).retData;

            if (dsDBData != null)
            {
                if ((dsDBData.Tables["User"]).Rows.Count > 0)
                {
                    result = new MembershipUser(eventSource,
                        (dsDBData.Tables["User"]).Rows[0]["NAME1"].ToString(),
                        (dsDBData.Tables["User"]).Rows[0]["KEY1"].ToString(),
                        (dsDBData.Tables["User"]).Rows[0]["EMAIL1"].ToString(),
                        "",
                        "",
                        true,
                        false,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now,
                        DateTime.Now);
                }
            }
        }
        catch (Exception exInOpen)
        {
            throw exInOpen;
        }

        return result;
    }

    public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
    {
        throw new Exception("Not Implemented");
    }

    public override int GetNumberOfUsersOnline()
    {
        throw new Exception("Not Implemented");
    }


    /// <summary>
    /// Mails the stored password instead of returning it. The result is an empty string on success
    /// or when no DataSet comes back. Any failure gives Password Mail Error, including an empty
    /// result where Rows[0] throws, a missing setting or a mail error. The answer argument is not
    /// checked.
    /// </summary>
    public override string GetPassword(string username, string answer)
    {
        string result;

        CalbelorDB db = new CalbelorDB();

        try
        {
            string siteUrl;

            DataSet dsDBData = null;

            dsDBData = (db.getTable("User", "GET_USER", "AND NAME1='" + SqlEscape(username) + "'", "")).retData;

            if (dsDBData != null)
            {
                if ((dsDBData.Tables["User"]).Rows.Count >= 0)
                {
                    //message from
                    string from = ConfigurationManager.AppSettings["SMTP.EMAIL.POSTMASTER"].ToString();

                    siteUrl = ConfigurationManager.AppSettings["SITEURL.MAIN"].ToString();

                    SmtpClient smtpClient = new SmtpClient();

                    MailMessage mailMessage = new MailMessage();

                    mailMessage.From = new MailAddress(from);

                    // message subject 
                    mailMessage.Subject = "Password Reminder : " + dsDBData.Tables["User"].Rows[0]["NAME1"].ToString();
                    // The recipient is the address stored in the table, not one supplied by the
                    // caller.
                    mailMessage.To.Add(dsDBData.Tables["User"].Rows[0]["EMAIL1"].ToString());
                    mailMessage.Headers.Add("X-Mailer", "Membership");
                    mailMessage.IsBodyHtml = true;

                    // message body 
                    string passwordText = "Your Password is : " + dsDBData.Tables["User"].Rows[0]["PW1"].ToString();

                    StreamReader htmlData = File.OpenText(ConfigurationManager.AppSettings["SERVER_ROOT"] + "/calbelorAdmin_c/mail/mail00-01.htm");

                    string htmlTemp = null;
                    string body = null;

                    while ((htmlTemp = htmlData.ReadLine()) != null)
                    {
                        // Same marker rule as in CreateUser: a marker at column 0 is not replaced.
                        if (htmlTemp.IndexOf("XX", 0) > 0)
                        {
                            htmlTemp = htmlTemp.Replace("XX", passwordText);
                        }

                        if (htmlTemp.IndexOf("SITEDOMAIN", 0) > 0)
                        {
                            htmlTemp = htmlTemp.Replace("SITEDOMAIN", ConfigurationManager.AppSettings["DIRECT.HTTP"].ToString());
                        }

                        body += htmlTemp;
                    }

                    htmlData.Close();

                    mailMessage.Body = body;

                    // send message, default values will be picked  up from web.config 
                    smtpClient.Send(mailMessage);
                }
            }

            result = "";
        }
        catch (Exception)
        {
            result = "Password Mail Error";
        }

        return result;
    }

    public override string GetUserNameByEmail(string email)
    {
        throw new Exception("Not Implemented");
    }

    public override string ResetPassword(string username, string answer)
    {
        throw new Exception("Not Implemented");
    }

    public override bool UnlockUser(string userName)
    {
        throw new Exception("Not Implemented");
    }

    public override void UpdateUser(MembershipUser user)
    {
        throw new Exception("Not Implemented");
    }

    /// <summary>
    /// Returns true only when VAL_USER finds a row matching both name and password. With a null
    /// username, ToUpper throws before any database call.
    /// </summary>
    public override bool ValidateUser(string username, string password)
    {
        bool result = false;

        // Validate 
        if ((username.ToUpper()).IndexOf("ADMIN") > -1 && (username.ToUpper()).IndexOf("RESERVED") > -1)
        {
            return result;
        }

        if ((username.ToUpper()).IndexOf("TEST") > -1)
        {
            return result;
        }

        try
        {
            CalbelorDB db = new CalbelorDB();
            DataSet dsDBData;

            dsDBData = null;

            // VAL_USER runs only when KeyUserPage is exactly Pass; with any other value dsDBData
            // stays null and every login fails. A missing setting throws, and the catch rethrows
            // it.
            if (ConfigurationManager.AppSettings["KeyUserPage"].ToString() == "Pass")
            {
                dsDBData = (db.getTable("User", "VAL_USER", "AND NAME1='" + SqlEscape(username) + "'", "AND PW1='" + SqlEscape(password) + "'")).retData;
            }

            if (dsDBData != null)
            {
                // Any matching row counts as success, whether there is one or several.
                if (Convert.ToInt32((dsDBData.Tables["User"]).Rows.Count) > 0)
                {
                    result = true;
                }
            }
        }
        catch (Exception exInOpen)
        {
            throw exInOpen;
        }

        return result;
    }


}
