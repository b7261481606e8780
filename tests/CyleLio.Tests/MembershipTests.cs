/*
 * Exercises the configured membership provider end to end through the static Membership API:
 * creating users, refusing duplicate names and e-mails, validating and changing passwords, looking
 * users up and mailing a password reminder. Mail checks go through Mail, which scans the .eml
 * files in MailFolder for one sent to a given address whose body holds given text. Each test
 * builds its user name from a fresh GUID fragment, so repeated runs do not collide. Each test
 * deletes its rows in a finally block through DataTests.Exec, so a failed assertion still removes
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Security;
using Xunit;

namespace Tests
{
    // Web.config's membership provider (CustomMembershipProvider) through Membership, on the Firebird table "User".
    public class MembershipTests
    {
        // Where the mail server stand-in (stubs/mail, started by scripts/start.sh) writes each mail.
        public const string MailFolder = "/tmp/cylelio-mail";

        [Fact]
        public void CreateConfirmValidateChangeGetRemind()
        {
            // The "j12" prefix plus 12 hex characters of a new GUID gives a 15-character name
            // unique to this run; the e-mail is built from it so the duplicate-e-mail check below
            // can reuse it.
            string user = "j12" + Guid.NewGuid().ToString("N").Substring(0, 12), email = user + "@cylelio.local";
            try
            {
                MembershipUser created = Membership.CreateUser(user, "first-pw", email);
                Assert.Equal(email, created.Email);
                // The confirmation mail is picked out by the link carrying this user's
                // ProviderUserKey, so it belongs to this creation.
                string confirmation = Mail(email, "Default.aspx?XX=" + created.ProviderUserKey);
                Assert.Contains("Password : first-pw", confirmation);
                Assert.Contains("<a href=\"http://127.0.0.1:8080\">http://127.0.0.1:8080</a>", confirmation);

                MembershipCreateStatus status;
                // Same name with a different e-mail: this overload returns null and reports the
                // reason through status instead of throwing.
                Assert.Null(Membership.CreateUser(user, "x-pw-long", "other" + email, null, null, true, out status));
                Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
                // A different name with the same e-mail tests e-mail uniqueness on its own.
                Membership.CreateUser("other" + user, "x-pw-long", email, null, null, true, out status);
                Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);

                Assert.True(Membership.ValidateUser(user, "first-pw"));
                Assert.False(Membership.ValidateUser(user, "wrong-pw"));
                // A wrong old password and an unknown user both return false; only the correct
                // pair below changes the password, which the next ValidateUser confirms.
                Assert.False(Membership.Provider.ChangePassword(user, "wrong-pw", "second-pw"));
                Assert.False(Membership.Provider.ChangePassword("no" + user, "first-pw", "second-pw"));
                Assert.True(Membership.Provider.ChangePassword(user, "first-pw", "second-pw"));
                Assert.True(Membership.ValidateUser(user, "second-pw"));

                Assert.Equal(email, Membership.GetUser(user).Email);
                Assert.Null(Membership.GetUser("no" + user));
                // GetAllUsers returns a non-generic collection, hence Cast; Single fails unless
                // exactly one user has this name.
                Assert.Single(Membership.GetAllUsers().Cast<MembershipUser>(), u => u.UserName == user);

                // GetPassword returns an empty string here; the current password arrives only in
                // the reminder mail checked next.
                Assert.Equal("", Membership.Provider.GetPassword(user, null));
                Assert.Contains("<p>Your Password is : second-pw</p><p>http://127.0.0.1:8080</p>", Mail(email, "Your Password is"));
            }
            finally
            {
                // Runs even when an assertion fails; if the user was never created the DELETE
                // matches no row.
                DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 = @name", "name", user);
            }
        }

        // PW1 holds 255 characters: a longer password is not stored, and neither call says it was.
        [Fact]
        public void FailedWritesAreReported()
        {
            // longPw is 300 characters, more than PW1's 255.
            string user = "j63" + Guid.NewGuid().ToString("N").Substring(0, 12), email = user + "@cylelio.local", longPw = new string('p', 300);
            try
            {
                Membership.CreateUser(user, "first-pw", email);
                // The refused change is reported as false, and the old password still validates,
                // so the row was left as it was.
                Assert.False(Membership.Provider.ChangePassword(user, "first-pw", longPw));
                Assert.True(Membership.ValidateUser(user, "first-pw"));

                MembershipCreateStatus status;
                // The over-long password fails at the write, which comes back as ProviderError
                // rather than a password-validation status.
                Assert.Null(Membership.CreateUser("x" + user, longPw, "x" + email, null, null, true, out status));
                Assert.Equal(MembershipCreateStatus.ProviderError, status);
            }
            finally
            {
                // Both names are removed, the "x" one only matching a row if its creation did
                // write one.
                DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 IN (@name, @x)", "name", user, "x", "x" + user);
            }
        }

        // The body of the mail to address (in the mail folder) that holds text.
        static string Mail(string address, string text)
        {
            // Files are checked in the order GetFiles returns them; the first one matching both
            // address and text wins.
            foreach (string file in Directory.GetFiles(MailFolder, "*.eml"))
            {
                // Splitting once at the first CRLF CRLF separates headers from body, so blank
                // lines inside the body stay in parts[1].
                string[] parts = File.ReadAllText(file).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
                // The CRLFs on both sides make the To header match exactly: for address
                // "j12ab@..." a mail to "otherj12ab@..." gives "\r\nTo: otherj12ab", which does
                // not hold "\r\nTo: j12ab".
                if (!parts[0].Contains("\r\nTo: " + address + "\r\n")) continue;
                // Any "base64" in the headers is taken to mean a base64 body, decoded as UTF-8;
                // otherwise the body is used as it is.
                string body = parts[0].Contains("base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : parts[1];
                if (body.Contains(text)) return body;
            }
            // Reached when no file matches, so the test fails naming the address and text it
            // looked for.
            throw new Exception("no mail to " + address + " with " + text);
        }
    }
}
