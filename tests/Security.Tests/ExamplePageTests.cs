/*
 * Drives the example security page of the running site through a Browser session. Each step posts
 * form fields by their full names and reads the text the page writes into its result span. Names
 * of users and roles carry Stamp, so runs against the same site don't clash with accounts left by
 * earlier runs. Some steps only set up state and ignore the result, for example creating a role
 * that may already exist.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // The directory providers and the controls on the example page /security/Default.aspx of the running site.
    public class ExamplePageTests
    {
        const string Page = "/security/Default.aspx";
        /// <summary>
        /// A hex tick count taken once for the class, so all tests share it; the tests keep their
        /// names apart with different prefixes such as qa, adm, pf and ed.
        /// </summary>
        static readonly string Stamp = DateTime.Now.Ticks.ToString("x");

        static string Result(Browser b)
        {
            // Non-greedy and Singleline, so text that spans lines, like the directory roles ending
            // in \n, is captured whole; HtmlDecode turns &amp; back into &. If no span matches,
            // the result is "".
            return WebUtility.HtmlDecode(Regex.Match(b.Html, "<span id=\"result\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);
        }

        static string Post(Browser b, params string[] nameValues)
        {
            b.PostBack(nameValues);
            return Result(b);
        }

        static string Field(Browser b, string id)
        {
            // Finds the generated full name of the control whose name ends in $id, for example
            // "profile$ctl00$FirstName", without hard-coding the container prefix; returns "" when
            // nothing matches.
            return Regex.Match(b.Html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
        }

        [Fact]
        public void UsersCommands_CreateRoleSelectItSearchByLetterSwitchProvider()
        {
            Browser b = new Browser();
            b.Get(Page);
            Assert.Equal("CreateUser: Success", Post(b, "userName", "qa" + Stamp, "password", "pw", "createUser", "x"));
            Post(b, "userName", "qb" + Stamp, "password", "pw", "createUser", "x");
            Assert.Equal("Role created: team" + Stamp, Post(b, "users$ctl00$RoleName", "team" + Stamp, "users$ctl00$cmdCreateRole", "x"));
            Assert.Equal("Roles of qa" + Stamp + ": team" + Stamp, Post(b, "userName", "qa" + Stamp, "roleName", "team" + Stamp, "addToRole", "x"));

            // Takes the postback target from the anchor whose text is the new role name; &#39; is
            // the encoded quote. Posting that target filters the list to the role's members, so
            // only qa is expected.
            string link = Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">team" + Stamp + "<").Groups[1].Value;
            Assert.Equal("1 user(s): qa" + Stamp, Post(b, "__EVENTTARGET", link));
            // Either case is allowed because names left by other runs also start with Q or q; the
            // same letter filter is tried on both the users and the letters controls.
            Assert.Matches("^\\d+ user\\(s\\): (Q|q)", Post(b, "__EVENTTARGET", "users$ctl00$alphabet$letterQ"));
            Assert.Contains("class=\"sel\" href=\"javascript:__doPostBack(&#39;users$ctl00$alphabet$letterQ", b.Html);
            Assert.Matches("^\\d+ user\\(s\\): (Q|q)", Post(b, "__EVENTTARGET", "letters$ctl00$alphabet$letterQ"));
            Assert.Contains("team" + Stamp + " (1)", Post(b, "__EVENTTARGET", "users$ctl00$cmdManageRoles"));
            Assert.Matches("^\\d+ user\\(s\\): ", Post(b, "__EVENTTARGET", "users$ctl00$cmdAllUsers"));
            // After switching the provider to Guests, the following All users command still
            // answers from Guests, which shows the choice persists across postbacks.
            Assert.Equal("Provider Guests, 0 user(s)", Post(b, "__EVENTTARGET", "users$ctl00$ProvidersList", "users$ctl00$ProvidersList", "Guests"));
            Assert.Equal("0 user(s): ", Post(b, "__EVENTTARGET", "users$ctl00$cmdAllUsers"));
        }

        [Fact]
        public void UserManager_OnThePage_RefusesToDeleteAnUnrestrictedUser()
        {
            Browser b = new Browser();
            b.Get(Page);
            // The result is not checked because the administrators role may already exist from an
            // earlier run.
            Post(b, "users$ctl00$RoleName", "administrators", "users$ctl00$cmdCreateRole", "x");
            Post(b, "userName", "adm" + Stamp, "password", "pw", "createUser", "x");
            Post(b, "userName", "adm" + Stamp, "roleName", "administrators", "addToRole", "x");
            Assert.Equal("ValidateUser: True", Post(b, "userName", "adm" + Stamp, "password", "pw", "validateUser", "x"));
            // Validation succeeds, but deleting is refused both for a member of an unrestricted
            // role and for the role itself.
            Assert.Equal("InvalidOperationException: A user in a role with unrestricted permissions cannot be deleted.", Post(b, "userName", "adm" + Stamp, "deleteUser", "x"));
            Assert.Equal("InvalidOperationException: A role with unrestricted permissions cannot be deleted.", Post(b, "roleName", "administrators", "deleteRole", "x"));
        }

        [Fact]
        public void ManageProfile_EditsInsertsAndViewsAProfile()
        {
            Browser b = new Browser();
            b.Get(Page);
            Post(b, "userName", "pf" + Stamp, "password", "pw", "createUser", "x");
            Post(b, "userName", "pi" + Stamp, "password", "pw", "createUser", "x");

            // With ?user= the form edits that user's profile, and FirstName starts out holding the
            // user name.
            b.Get(Page + "?user=pf" + Stamp);
            Assert.Contains("value=\"pf" + Stamp + "\" name=\"profile$ctl00$FirstName\"", b.Html);
            // The age "forty" fails validation, so the page writes no result and nothing is saved.
            Assert.Equal("", Post(b, Field(b, "FirstName"), "Ann", Field(b, "Age"), "forty", Field(b, "submitButton"), "Submit"));
            // "Lee & Co" checks HTML encoding: in view mode it must show up as &amp;.
            Assert.Equal("Profile saved for pf" + Stamp, Post(b, Field(b, "FirstName"), "Ann", Field(b, "LastName"), "Lee & Co", Field(b, "Age"), "42",
                Field(b, "Newsletter"), "on", Field(b, "AvatarImageUrl"), "/ann.png", Field(b, "submitButton"), "Submit"));
            b.Get(Page + "?user=pi" + Stamp + "&mode=Insert");
            Assert.Equal("Profile saved for pi" + Stamp, Post(b, Field(b, "FirstName"), "Ida", Field(b, "Age"), "7", Field(b, "submitButton"), "Submit"));

            b.Get(Page + "?user=pf" + Stamp + "&mode=View");
            foreach (string shown in new[] { ">Ann</span>", ">Lee &amp; Co</span>", ">42</span>", "src=\"/ann.png\"" })
                Assert.Contains(shown, b.Html);
            Assert.Matches("id=\"profile_ctl00_Newsletter\"[^>]*checked=\"checked\"", b.Html);
            // The mode is matched without regard to case: "view" works like "View".
            b.Get(Page + "?user=pi" + Stamp + "&mode=view");
            Assert.Contains(">Ida</span>", b.Html);
            Assert.Contains(">7</span>", b.Html);
        }

        [Fact]
        public void PermissionSets_SaveGrantAndDenyPerRole()
        {
            Browser b = new Browser();
            b.Get(Page);
            Post(b, "users$ctl00$RoleName", "ed" + Stamp, "users$ctl00$cmdCreateRole", "x");
            b.Get(Page);
            // Picking the role in the list posts back and loads its checkboxes.
            b.PostBack("__EVENTTARGET", "permissions$ctl00$rolesList", "permissions$ctl00$rolesList", "ed" + Stamp);
            Assert.Contains("<ul><li><strong>View</strong>", b.Html);
            // Grant and deny are the bit sums of the ticked allow and deny boxes.
            Assert.Contains("Pages ed" + Stamp + ": grant 5, deny 8", Post(b, "permissions$ctl00$rolesList", "ed" + Stamp,
                "permissions$ctl00$allowView", "on", "permissions$ctl00$allowModify", "on", "permissions$ctl00$denyDelete", "on", "permissions$ctl00$saveButton", "Save"));
            b.PostBack("__EVENTTARGET", "services$ctl00$rolesList", "services$ctl00$rolesList", "ed" + Stamp);
            Assert.Contains("Search ed" + Stamp + ": grant 1, deny 0", Post(b, "services$ctl00$rolesList", "ed" + Stamp, "services$ctl00$allowSearch", "on", "services$ctl00$saveButton", "Save"));

            b.Get(Page);
            b.PostBack("__EVENTTARGET", "permissions$ctl00$rolesList", "permissions$ctl00$rolesList", "ed" + Stamp);
            // After a fresh load, the boxes show what was stored, not what was last posted.
            Assert.Matches("id=\"permissions_ctl00_allowView\" type=\"checkbox\" name=\"[^\"]*\" checked=\"checked\"", b.Html);
            Assert.Matches("id=\"permissions_ctl00_denyDelete\" type=\"checkbox\" name=\"[^\"]*\" checked=\"checked\"", b.Html);
            Assert.DoesNotMatch("id=\"permissions_ctl00_allowCreate\" type=\"checkbox\" name=\"[^\"]*\" checked", b.Html);

            // An unrestricted role has every right, and its settings can't be changed.
            Post(b, "users$ctl00$RoleName", "administrators", "users$ctl00$cmdCreateRole", "x");
            b.Get(Page);
            b.PostBack("__EVENTTARGET", "permissions$ctl00$rolesList", "permissions$ctl00$rolesList", "administrators");
            // For an unrestricted role, every right is shown checked and disabled, and Save is
            // disabled.
            Assert.Matches("id=\"permissions_ctl00_allowDelete\"[^>]*disabled=\"disabled\" checked=\"checked\"", b.Html);
            Assert.Matches("name=\"permissions\\$ctl00\\$saveButton\"[^>]*disabled=\"disabled\"", b.Html);
        }

        // Needs the slapd of stubs/ldap: the role provider's roles and RoleExists, and the profile provider's read, write
        // and delete for a name that the directory lacks, which has no profile to share with other such names.
        [Fact]
        public void DirectoryProviders_AnswerFromSlapd()
        {
            Browser b = new Browser();
            b.Get(Page);
            string roles = Post(b, "userName", "alice", "roleName", "Editors", "directory", "x");
            Assert.Contains("Directory roles: Administrators, Editors, Writers\n", roles);
            Assert.Contains("RoleExists(editors): True, RoleExists(guests): False", roles);
            // For a name the directory lacks, the write does not persist: both reads give "" and
            // nothing is deleted.
            Assert.Equal("Directory profile of nobody: read \"\", written \"\", deleted 0, read \"\"", Post(b, "userName", "nobody", "firstName", "Ann", "directoryProfile", "x"));
        }
    }
}
