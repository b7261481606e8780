/*
 * Each test drives the running site through a Browser, loading pages with Get and posting the
 * current page back with PostBack, given as form-name and value pairs. It then checks the returned
 * Html or Url, and reads or seeds the database through DataTests.Exec and DataTests.Scalar. Tests
 * that write User or users rows key them by the per-test name field and delete them in a finally
 * block, so a failed assertion still removes the rows. PostBack is only called after a Get or an
 * earlier PostBack on the same Browser, because it posts from the page that Browser last loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // In the running site: sign-in (uc/Login.ascx as Default.aspx's DocLogi), registration
    // (uc/CreateUserCom.ascx on uc/CreateUser.aspx) and the contact form (uc/ep_Contact.aspx). Login's bp_* calls
    // are given SQL that Firebird can't run: those parts take the code's error path.
    public class AccountsTests
    {
        /// <summary>
        /// Each posted field name is one of these prefixes plus the control's ID. For example, L +
        /// "UserName" gives "DocLogi$Login1$UserName" for the sign-in box, and W + "Email" gives
        /// the email field of the wizard's step.
        /// </summary>
        const string L = "DocLogi$Login1$", W = "CreateUserCom1$CreateUserWizard1$ctl02$";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own name. It is "ac"
        /// plus the first 10 hex digits of a new Guid, 12 characters in all, so rows from other
        /// tests or runs are unlikely to share it.
        /// </summary>
        readonly string name = "ac" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Loads the registration page and then posts the wizard's fields together with its Next
        /// button's name and caption. The first name is always "Ana" and the last name "K" + user,
        /// which the users-row check of the registration test expects.
        /// </summary>
        static Browser Register(string user, string password, string email)
        {
            Browser b = new Browser();
            b.Get("/uc/CreateUser.aspx");
            b.PostBack(W + "UserName", user, W + "Password", password, W + "Email", email, W + "FirstName", "Ana", W + "LastName", "K" + user,
                "CreateUserCom1$CreateUserWizard1$CustomNavigationTemplateContainerID0$StepNextButtonButton", "Create User");
            return b;
        }

        [Fact]
        public void SignIn_ThroughTheMembershipProvider_ExplainsAFailure()
        {
            try
            {
                // The row is seeded directly, so the password is known to be pw-one before any
                // sign-in attempt.
                DataTests.Exec("INSERT INTO \"User\" (NAME1, PW1, EMAIL1) VALUES (@n, 'pw-one', 'ac@x.local')", "n", name);
                Browser b = new Browser();
                b.Get("/Default.aspx");
                // bp_Login can't run: every failure reads as an unknown user, without the reminder button (Button1)
                b.PostBack(L + "UserName", name, L + "Password", "pw-two", L + "LoginButton", "Login");
                // A wrong password for an existing user still gives the unknown-user text. The
                // page must show neither the reminder button nor this user's name in the
                // Default_UserName span.
                Assert.Contains("Niepoprawny login, nie mozna odnaleźć takiego użytkownika.", b.Html);
                Assert.DoesNotContain(L + "Button1", b.Html);
                Assert.DoesNotContain("Default_UserName\">" + name, b.Html);

                // Posts again from the page the failed attempt returned, now with the right
                // password. It expects to land on Default.aspx with the name shown in its span.
                b.PostBack(L + "UserName", name, L + "Password", "pw-one", L + "LoginButton", "Login");
                Assert.EndsWith("/Default.aspx", b.Url);
                Assert.Contains("<span id=\"Default_UserName\">" + name + "</span>", b.Html);
            }
            finally { DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 = @n", "n", name); }
        }

        [Fact]
        public void Login_Captions_BackAndClose()
        {
            Browser b = new Browser();
            // The query value picks the captions. With 1=1, Button3 reads "Zamknij", no btnNext is
            // shown, and clicking Button3 goes to Zamknij.aspx.
            b.Get("/Default.aspx?1=1");
            Assert.Contains("value=\"Zamknij\" id=\"DocLogi_Login1_Button3\"", b.Html);
            Assert.DoesNotContain("DocLogi_Login1_btnNext", b.Html);
            b.PostBack(L + "Button3", "Zamknij");
            Assert.EndsWith("/Zamknij.aspx", b.Url);

            // With 1=2, Button3 reads "Powrót", btnNext and btnlogin are both rendered, and
            // clicking Button3 returns to Default.aspx.
            b.Get("/Default.aspx?1=2");
            Assert.Contains("value=\"Powrót\" id=\"DocLogi_Login1_Button3\"", b.Html);
            Assert.Contains("id=\"DocLogi_Login1_btnNext\"", b.Html);
            Assert.Contains("id=\"DocLogi_Login1_btnlogin\"", b.Html); // zalogowany is "0"
            b.PostBack(L + "Button3", "Powrót");
            Assert.EndsWith("/Default.aspx", b.Url);
        }

        [Fact]
        public void Register_MailsConfirmation_PutsUserIntoDefaultRoles()
        {
            string email = name + "@cylelio.local";
            try
            {
                // CreateUser.aspx names the host store's roles (web.config) as DefaultRoles
                Browser roles = new Browser();

                Browser b = Register(name, "pw-one", email);
                Assert.Contains("Your account has been successfully created.", b.Html);
                // The password is stored as typed, so the row holds "pw-one" itself.
                Assert.Equal("pw-one", DataTests.Scalar("SELECT PW1 FROM \"User\" WHERE NAME1 = @v", "v", name));
                // The user's KEY1 is read back so the confirmation link in the mail can be matched
                // against it.
                string key = DataTests.Scalar("SELECT KEY1 FROM \"User\" WHERE NAME1 = @v", "v", name);
                // Reads every .eml file in the mail folder and keeps only those with a To header
                // line of exactly this address. It splits each at the first blank line into header
                // and body, and decodes the body from base64 as UTF-8. Single fails if no mail, or
                // more than one mail, went to this address.
                string mail = Directory.GetFiles(MembershipTests.MailFolder, "*.eml").Select(File.ReadAllText)
                    .Where(m => m.Contains("\r\nTo: " + email + "\r\n"))
                    .Select(m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None)[1])))
                    .Single();
                Assert.Contains("Default.aspx?XX=" + key + "\"", mail);
                Assert.Contains("Password : pw-one", mail);
                // A separate Browser asks the test page for the user's roles, and they must come
                // back as "Users,Uploaders".
                Assert.Equal("Users,Uploaders", roles.Get("/test/SetRoles.aspx?user=" + name).Trim());
                // and a users row: the login, the last name (the name its check looks for), the mail and the first name
                Assert.Equal(name + " K" + name + " " + email + " Ana",
                    DataTests.Scalar("SELECT userid || ' ' || username || ' ' || email || ' ' || firstname FROM users WHERE userid = @v", "v", name));
            }
            finally
            {
                // Registration writes to both User and users, so both rows are removed.
                DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 = @n", "n", name);
                DataTests.Exec("DELETE FROM users WHERE userid = @n", "n", name);
            }
        }

        [Fact]
        public void Registration_FreshActivationCode_RefusesATakenName()
        {
            // Captures the 36-character value of the wizard's activation_text input: hex digits
            // and dashes, as in a Guid's text. W is escaped because its "$" signs would otherwise
            // act as end anchors.
            Regex code = new Regex("value=\"([0-9a-f-]{36})\" name=\"" + Regex.Escape(W) + "activation_text\"");
            Browser b = new Browser();
            string first = code.Match(b.Get("/uc/CreateUser.aspx")).Groups[1].Value;
            // Groups[1].Value is empty when the regex does not match, so this checks that a code
            // was rendered at all. The next line checks that a second load gives a different code.
            Assert.NotEqual("", first);
            Assert.NotEqual(first, code.Match(b.Get("/uc/CreateUser.aspx")).Groups[1].Value);
            try
            {
                DataTests.Exec("INSERT INTO \"User\" (NAME1, PW1, EMAIL1) VALUES (@n, 'pw-one', 'ac@x.local')", "n", name);
                // The name is seeded first, so registering it again must give the taken-name
                // message. The count of 1 on the next line shows no second row was added.
                Assert.Contains("Please enter a different user name.", Register(name, "pw-two", name + "@cylelio.local").Html);
                Assert.Equal("1", DataTests.Scalar("SELECT COUNT(*) FROM \"User\" WHERE NAME1 = @v", "v", name));
            }
            finally { DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 = @n", "n", name); }
        }

        [Fact]
        public void ContactForm_Modes()
        {
            Browser b = new Browser();
            // With no mode, the name cell reads "First name", and the separate first-name and
            // mobile rows are absent.
            b.Get("/uc/ep_Contact.aspx");
            Assert.Contains("<td id=\"td_name\">First name</td>", b.Html);
            Assert.DoesNotContain("id=\"tr_fname\"", b.Html);
            Assert.DoesNotContain("id=\"tr_mobile\"", b.Html);

            // In mode2 the name cell reads "Last name", and all five extra rows are rendered.
            b.Get("/uc/ep_Contact.aspx?mode=mode2");
            Assert.Contains("<td id=\"td_name\">Last name</td>", b.Html);
            foreach (string row in new[] { "tr_fname", "tr_lname", "tr_type", "tr_space", "tr_mobile" })
                Assert.Contains("<tr id=\"" + row + "\">", b.Html);
        }

        [Fact]
        public void ContactForm_RefillsFromSessionOnce_AndClears()
        {
            Browser b = new Browser();
            // ep_cont_frmusr7 is no number: the type stays at its first item
            b.Get("/test/SetSession.aspx?ep_cont_frmusr1=Kos&ep_cont_frmusr2=ana@x.local&ep_cont_frmusr3=note&ep_cont_frmusr4=0401"
                + "&ep_cont_frmusr5=Ana&ep_cont_frmusr6=Kos&ep_cont_frmusr7=x&ep_cont_frmusr8=0&ep_cont_frmusr9=250");
            b.Get("/uc/ep_Contact.aspx?mode=mode3");
            // The session values appear as the fields' values, and FRMUSR1 is rendered disabled.
            Assert.Contains("value=\"Kos\" name=\"FRMUSR1\" disabled=\"disabled\"", b.Html);
            foreach (string field in new[] { "ana@x.local\" name=\"FRMUSR2", "note\" name=\"FRMUSR3", "0401\" name=\"FRMUSR4", "Ana\" name=\"FRMUSR5", "250\" name=\"FRMUSR9" })
                Assert.Contains("value=\"" + field + "\"", b.Html);
            // The radio group FRMUSR7 keeps "0" checked. FRMUSR8 renders unchecked for a session
            // value of "0".
            Assert.Contains("name=\"FRMUSR7\" value=\"0\" checked=\"checked\"", b.Html);
            Assert.Contains("<input id=\"FRMUSR8\" type=\"checkbox\" name=\"FRMUSR8\" />", b.Html);

            // Clear empties the text fields even though values were posted. It resets FRMUSR7 to
            // "0" although "1" was posted, and leaves FRMUSR8 checked.
            b.PostBack("FRMUSR2", "ana@x.local", "FRMUSR5", "Ana", "FRMUSR7", "1", "Button2", "Clear");
            Assert.Contains("<input type=\"text\" name=\"FRMUSR1\" id=\"FRMUSR1\" />", b.Html);
            Assert.Contains("<input type=\"text\" name=\"FRMUSR2\" id=\"FRMUSR2\" />", b.Html);
            Assert.Contains("<input type=\"text\" name=\"FRMUSR5\" id=\"FRMUSR5\" />", b.Html);
            Assert.Contains("name=\"FRMUSR7\" value=\"0\" checked=\"checked\"", b.Html);
            Assert.Contains("name=\"FRMUSR8\" checked=\"checked\"", b.Html);

            // the session values were taken once
            Assert.Contains("<input type=\"text\" name=\"FRMUSR1\" id=\"FRMUSR1\" />", b.Get("/uc/ep_Contact.aspx?mode=mode3"));
        }
    }
}
