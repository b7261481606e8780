/*
 * Drives a login user control whose inner Login1 template holds the buttons, literal and labels
 * that are fetched by ID. On load it sets button visibility and captions from an app setting and
 * the "1" query key, and it handles an "l" query code by checking it, then updating it through
 * EpxDB and showing the outcome. The caption Page_Load gives Button3 is what Button3_Click later
 * reads to pick a redirect. After a failed login, Login1_LoginError runs two lookups to choose a
 * message and may reveal Button1. Button1_Click then mails a link that carries the same "l" code
 * Page_Load reads.
 */
using System;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Net.Mail;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace CyleLio.uc
{
    public class Login : System.Web.UI.UserControl
    {
        protected Label Label1;
        /// <summary>
        /// Its child controls exist only inside its template, so every handler reaches them through
        /// FindControl with a literal ID.
        /// </summary>
        protected System.Web.UI.WebControls.Login Login1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Any value other than "0" hides the btnlogin input and clears the status label before
            // the query-string checks run.
            if (ConfigurationManager.AppSettings["zalogowany"].ToString() != "0")
            {
                HtmlInputButton hib2 = (HtmlInputButton)Login1.FindControl("btnlogin");
                hib2.Visible = false;
                Label1.Text = "";
            }

            // Only "1" and "2" change anything, and they set the Button3 caption that
            // Button3_Click compares. Any other value keeps the template defaults.
            if (Request.QueryString["1"] != null)
            {
                if (Request.QueryString["1"] == "1")
                {
                    Button Button31 = ((Button)Login1.FindControl("Button3"));
                    Button31.Text = "Zamknij";
                    HtmlInputButton hib = (HtmlInputButton)Login1.FindControl("btnNext");
                    hib.Visible = false;
                }
                if (Request.QueryString["1"] == "2")
                {
                    Button Button31 = ((Button)Login1.FindControl("Button3"));
                    Button31.Text = "Powrót";
                    HtmlInputButton hib = (HtmlInputButton)Login1.FindControl("btnNext");
                    hib.Visible = true;
                }
            }

            // Single quotes in the code are doubled before it is wrapped in quotes, so O'Brien is
            // passed as 'O''Brien'. The first cell of the first row is compared with "-99" before
            // any update is attempted.
            if (Request.QueryString["l"] != null)
            {
                EpxDB db = new EpxDB();
                DataSet ds = db.getTable("bp_Login_Return", "ret;retMsg", "'" + Request.QueryString["l"].ToString().Replace("'", "''") + "'", "").retData;
                if (ds.Tables[0].Rows[0][0].ToString() == "-99")
                {
                    Label1.Text = "Podales nieprawidlowe dane logowania !";
                }
                else
                {
                    // The update reports through retMsg. Only "OK" and "BLAD" set a message, and
                    // any other text leaves the messages unchanged.
                    String OpisTrans = db.updTable("bp_Login_Return", "ret;retMsg", "'" + Request.QueryString["l"].ToString().Replace("'", "''") + "'", "").retMsg;
                    if (OpisTrans == "OK")
                    {
                        Login1.FailureText = "Konto zostało aktywowane.";
                        try
                        {
                            DataSet dsUser = db.getTable("bp_MultiSelect", "ret;retMsg", "'" + Request.QueryString["l"].ToString().Replace("'", "''") + "'", "").retData;
                            if (dsUser != null && dsUser.Tables["Table"].Rows.Count >= 0)
                            {
                                String UserId = dsUser.Tables["Table"].Rows[0]["PlkBpId"].ToString();
                                String UserCzlon = dsUser.Tables["Table"].Rows[0]["PlkBpCzlonek"].ToString();
                                String MobCzlon = "";
                                // The two optional columns are read in their own try blocks, so a
                                // missing column leaves an empty string. A missing mandatory
                                // column throws to the outer catch instead.
                                try
                                {
                                    MobCzlon = dsUser.Tables["Table"].Rows[0]["PlkBpMobilnoczlon"].ToString();
                                }
                                catch (Exception ex) { }
                                String MailCzlon = "";
                                try
                                {
                                    MailCzlon = dsUser.Tables["Table"].Rows[0]["PlkBpMailczlon"].ToString();
                                }
                                catch (Exception ex) { }
                                String UserPlkID = dsUser.Tables["Table"].Rows[0]["PlkBpPlkID"].ToString();
                                String UserPlkPrac = dsUser.Tables["Table"].Rows[0]["PlkBpPlkPracId"].ToString();
                            }
                            // This is reached only when every mandatory column read succeeds.
                            Label1.Text = "Haslo zostało wysłane";
                        }
                        catch (Exception ex2)
                        {
                            // The success text set above is replaced here when reading the user
                            // row fails.
                            Login1.FailureText = "Nie udało się odczytać danych użytkownika.";
                        }
                    }
                    if (OpisTrans == "BLAD")
                    {
                        Login1.FailureText = "Link aktywacyjny jest nieaktualny.";
                    }
                }
            }
        }

        protected void Login1_LoggedIn(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// A caption other than the two set in Page_Load produces no redirect.
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)
        {
            Button Button3 = ((Button)Login1.FindControl("Button3"));
            if (Button3.Text == "Powrót")
            {
                Response.Redirect("Default.aspx");
            }
            else if (Button3.Text == "Zamknij")
            {
                Response.Redirect("Zamknij.aspx");
            }
        }
        /// <summary>
        /// The first lookup passes only the user name. If it returns rows, the credentials message
        /// is shown and the second lookup is skipped.
        /// </summary>
        protected void Login1_LoginError(object sender, EventArgs e)
        {
            EpxDB db = new EpxDB();
            try
            {
                DataSet ds = db.getTable("bp_Login", "", "'" + Login1.UserName.Replace("'", "''") + "'", "").retData;

                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        Login1.FailureText = "Podales nieprawidlowe dane logowania !";
                        return;
                    }
                }
                // The second lookup adds the password. Rows mean the account is inactive, and
                // Button1 is shown so a link can be requested. A null result hides Button1. An
                // empty non-null result, or any exception, leaves the default failure text.
                ds = db.getTable("bp_Login", "", "'" + Login1.UserName.Replace("'", "''") + "'", "'" + Login1.Password.Replace("'", "''") + "'").retData;
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        Login1.FailureText = "Konto jest nieaktywne.";
                        Button Button1 = (Button)Login1.FindControl("Button1");
                        Button1.Visible = true;
                    }
                }
                else
                {
                    Login1.FailureText = "Niepoprawny login, nie mozna odnaleźć takiego użytkownika.";
                    Button Button1 = (Button)Login1.FindControl("Button1");
                    Button1.Visible = false;
                }
            }
            catch (Exception e1)
            {

            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Button Button1 = (Button)Login1.FindControl("Button1");
            // The button is hidden before the send, so it is not offered again even when sending
            // fails.
            Button1.Visible = false;

            try
            {
                EpxDB db = new EpxDB();
                DataSet ds = db.getTable("bp_Login_Password", "login;email;login_code", "'" + Login1.UserName.Replace("'", "''") + "'", "").retData;
                if (ds != null && ds.Tables["Table"].Rows.Count >= 0)
                {
                    String from = ConfigurationManager.AppSettings["mailfrom"].ToString();
                    String adres = ConfigurationManager.AppSettings["adres"].ToString();
                    // An empty setting stops here, and the message is written straight to the
                    // template's FailureText literal.
                    if (adres == "")
                    {
                        Literal FailureText = (Literal)Login1.FindControl("FailureText");
                        FailureText.Text = "Serwis pocztowy obecnie nie odpowiada.";
                        return;
                    }
                    if (adres.IndexOf("http://") < 0)
                    {
                        adres = "http://" + adres;
                    }
                    SmtpClient smtp = new SmtpClient();
                    MailMessage message = new MailMessage();
                    MailAddress fromAddress = new MailAddress(from);
                    message.From = fromAddress;
                    message.Subject = "Przypomnienie hasła: " + ds.Tables["Table"].Rows[0]["login"].ToString();
                    message.To.Add(ds.Tables["Table"].Rows[0]["email"].ToString());
                    message.Headers.Add("Importance", "Normal");
                    message.IsBodyHtml = true;
                    String linkText = "Kliknij tutaj, aby się zalogować";
                    // The link targets Default.aspx with the code under the "l" key, which is the
                    // key Page_Load reads to activate the account.
                    String message1 = "<a href=\"" + adres + "/Default.aspx?l=" + ds.Tables["Table"].Rows[0]["login_code"].ToString() + "\">" + linkText + "</a>";
                    // The setting is joined to the file name with no separator added, so "C:\tpl\"
                    // gives "C:\tpl\PasswordReminder.htm".
                    System.IO.StreamReader sr = System.IO.File.OpenText(ConfigurationManager.AppSettings["templatedir"] + "PasswordReminder.htm");
                    String line = null;
                    String content = null;
                    // Placeholders are replaced one line at a time, so a placeholder split across
                    // two lines stays in the text. Lines are joined without newlines, and an empty
                    // file leaves content null.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.IndexOf("#message1#", 0) >= 0)
                        {
                            line = line.Replace("#message1#", message1);
                        }
                        if (line.IndexOf("#logo#", 0) >= 0)
                        {
                            line = line.Replace("#logo#", ConfigurationManager.AppSettings["logo"].ToString());
                        }
                        if (line.IndexOf("#adres#", 0) >= 0)
                        {
                            // This uses the raw setting, not the http-prefixed value built into
                            // the link.
                            line = line.Replace("#adres#", ConfigurationManager.AppSettings["adres"].ToString());
                        }
                        content = content + line;
                    }
                    sr.Close();
                    message.Body = content;
                    // The parameterless SmtpClient takes its host and port from the application's
                    // mail settings. Any exception in this method is caught and nothing is shown
                    // to the user.
                    smtp.Send(message);
                }
            }
            catch (Exception e1)
            {
            }
        }
    }
}
