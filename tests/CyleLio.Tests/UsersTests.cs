/*
 * Drives the running site's users and contacts pages end to end. Each test seeds its own rows with
 * DataTests.Exec, then works the pages through Browser with GETs, postbacks and AjaxPro calls to
 * the type in T. It checks the rendered markup, the JSON answers, or table contents read back with
 * Scalar. The per-instance id and n keep the seeded keys apart, and tests that seed rows delete
 * them by those keys in finally blocks, which run even when an assertion fails. Session values are
 * set by visiting /test/SetSession.aspx on the same Browser before the call that needs them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xunit;
using static Tests.DataTests;

namespace Tests
{
    // Users and contacts: ep_Users1.aspx and uc/ep_Users.ascx in the running site, its AJAX methods
    // through the AjaxPro handler. Users sign in through Default.aspx's Login control; session values that the larger
    // program sets come from /test/SetSession.aspx; the host that calls publicTree is /test/UsersHost.aspx.
    public class UsersTests
    {
        /// <summary>
        /// AjaxPro type name passed to Browser.Ajax with a method name and a JSON body holding that
        /// method's parameters.
        /// </summary>
        const string T = "CyleLio.uc.ep_Users";
        /// <summary>
        /// "u9" plus the first 10 hex digits of a new Guid, 12 characters in all. xUnit builds a
        /// new class instance for each test, so each test gets its own value, used as a user name,
        /// password and row key.
        /// </summary>
        readonly string id = "u9" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Random.Next excludes its upper bound, so n lies in 100000000..999999998, and n + 1, used
        /// as a second numeric key, still fits an int and keeps nine digits.
        /// </summary>
        readonly int n = new Random().Next(100000000, 999999999);

        // signs in through the site's own Login control with a row of table "User" (removed again by the caller)
        static Browser SignIn(string user, string pw)
        {
            // The password doubles as the cleanup key: every caller passes its id as pw and
            // deletes "User" rows WHERE PW1 = id.
            DataTests.Exec("INSERT INTO \"User\" (NAME1, PW1) VALUES (@u, @p)", "u", user, "p", pw);
            Browser b = new Browser();
            // The login page is loaded first so the postback is sent from it; the three posted
            // names are the Login control's user name, password and button.
            b.Get("/Default.aspx");
            b.PostBack("DocLogi$Login1$UserName", user, "DocLogi$Login1$Password", pw, "DocLogi$Login1$LoginButton", "Login");
            return b;
        }

        static string TreeOf(string html, string panel)
        {
            // Matches the whole attribute, so "DocCon" never finds "DocConPublic_Tree_User".
            int i = html.IndexOf("id=\"" + panel + "_Tree_User\"");
            // Returns from the id attribute up to the first "</div>" after it, e.g. <div
            // id="DocCon_Tree_User"><ul><li>a</li></ul></div> gives
            // id="DocCon_Tree_User"><ul><li>a</li></ul>; null when the tree is not rendered.
            return i < 0 ? null : html.Substring(i, html.IndexOf("</div>", i) - i);
        }

        /// <summary>
        /// The page opens on the private panel; each button postback leaves exactly one of the two
        /// trees rendered.
        /// </summary>
        [Fact]
        public void SwitchesPrivateAndPublicPanels()
        {
            Browser b = new Browser();
            b.Get("/ep_Users1.aspx");
            Assert.NotNull(TreeOf(b.Html, "DocCon"));
            Assert.DoesNotContain("DocCon_HiddenControl1", b.Html);
            Assert.Null(TreeOf(b.Html, "DocConPublic"));
            b.PostBack("Default_Public", "Public");
            Assert.Null(TreeOf(b.Html, "DocCon"));
            Assert.NotNull(TreeOf(b.Html, "DocConPublic"));
            b.PostBack("Default_Private", "Private");
            Assert.NotNull(TreeOf(b.Html, "DocCon"));
            Assert.Null(TreeOf(b.Html, "DocConPublic"));
        }

        // a folder posted from another page: lookupFieldsValue1 finds its owner; an unknown one, or one whose owner is
        // ?id, goes back to the start page
        [Fact]
        public void PostedFolderIsChecked()
        {
            try
            {
                // The row ties the folder id to invoice inv9 and owner owner9, matching inv_id and
                // user in the posted form.
                DataTests.Exec("INSERT INTO podatki (id, pformid, kdo) VALUES (@id, 'inv9', 'owner9')", "id", id);
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "RCBFolder", "fold9" }, { "inv_id", "inv9" }, { "user", "owner9" } });
                // HttpClient follows redirects by default, so RequestUri below is the final
                // address: the page itself when accepted, /Default.aspx when sent back.
                var client = new HttpClient();
                var ok = client.PostAsync(Browser.Site + "/ep_Users1.aspx?file=" + id + "&id=other", form).Result;
                Assert.EndsWith("/ep_Users1.aspx?file=" + id + "&id=other", ok.RequestMessage.RequestUri.ToString());
                // The accepted folder appears as the value of the Fields panel's doc_node text
                // box.
                Assert.Contains("name=\"DocCon$Fields$doc_node\" id=\"DocCon_Fields_doc_node\" type=\"text\" value=\"fold9\"", ok.Content.ReadAsStringAsync().Result);
                // "x" + id names no podatki row, so the visitor is sent back.
                Assert.EndsWith("/Default.aspx", client.PostAsync(Browser.Site + "/ep_Users1.aspx?file=x" + id + "&id=other", form).Result.RequestMessage.RequestUri.ToString());
                // Same row, but ?id equals its owner owner9, which is sent back too.
                Assert.EndsWith("/Default.aspx", client.PostAsync(Browser.Site + "/ep_Users1.aspx?file=" + id + "&id=owner9", form).Result.RequestMessage.RequestUri.ToString());
            }
            finally { DataTests.Exec("DELETE FROM podatki WHERE id = @id", "id", id); }
        }

        // the admin and permission panels by the signed-in user and ?mode=; no tree for the user "anonymous"
        [Theory]
        [InlineData("admin", "?mode=1", true, true, "<div id")]
        [InlineData("admin", "?mode=0", false, false, "<div disabled=\"disabled\" id")]
        [InlineData("admin", "", true, true, "<div id")]
        [InlineData("guest", "", true, false, "<div id")]
        [InlineData("anonymous", "", true, true, null)]
        public void PanelsByUserAndMode(string user, string query, bool admin, bool permission, string tree)
        {
            // SignIn's row exists before any check, so the finally block removes it even when a
            // check fails.
            try
            {
                Browser b = SignIn(user, id);
                b.Get("/ep_Users1.aspx" + query);
                Assert.Equal(admin, b.Html.Contains("id=\"DocCon_hideadmin\""));
                Assert.Equal(permission, b.Html.Contains("id=\"DocCon_hidepermission\""));
                // tree is the markup expected before ="DocCon_Tree_User": "<div id" for an enabled
                // tree, the disabled form for ?mode=0. For null the concatenation leaves only
                // ="DocCon_Tree_User", which must then be absent.
                Assert.Equal(tree != null, b.Html.Contains(tree + "=\"DocCon_Tree_User\""));
            }
            finally { DataTests.Exec("DELETE FROM \"User\" WHERE PW1 = @p", "p", id); }
        }

        // the tree from table Users by the user's own user_filter (?id names another user for the admin only): its query
        // names the column admin (reserved in Firebird), so the tree stays empty; Users_Refresh rebinds it, Button1
        // switches to the invitation options
        [Fact]
        public void UsersTreeRefreshAndOptions()
        {
            try
            {
                // user_filter is stored as the SQL text parent_id = '<id>', built with doubled
                // quotes and Firebird's ||; parent_id holds the same id.
                DataTests.Exec("INSERT INTO Users (userid, UserName, FullName, user_filter, parent_id) VALUES (@id, @id, 'Own Name', 'parent_id = ''' || @id || '''', @id)", "id", id);
                DataTests.Exec("INSERT INTO Users (userid, UserName) VALUES ('o' || @id, 'o' || @id)", "id", id);
                Browser b = SignIn(id, id);
                // The signed-in user is no admin, so ?id naming the other user still shows the
                // user's own username.
                b.Get("/ep_Users1.aspx?id=o" + id);
                Assert.Contains("id=\"DocCon_Fields_username\" type=\"text\" value=\"" + id + "\"", b.Html);
                b.Get("/ep_Users1.aspx");
                Assert.Contains("id=\"DocCon_Fields_username\" type=\"text\" value=\"" + id + "\"", b.Html);
                // The tree renders but holds no <li> items, before and after Users_Refresh.
                Assert.DoesNotContain("<li", TreeOf(b.Html, "DocCon"));
                b.PostBack("DocCon$Users_Refresh", "Refresh");
                Assert.DoesNotContain("<li", TreeOf(b.Html, "DocCon"));
                // Button1 toggles: the first click hides the tree and shows the invitation
                // options, the second brings the tree back.
                b.PostBack("DocCon$Button1", "Options");
                Assert.Null(TreeOf(b.Html, "DocCon"));
                Assert.Contains("DocCon_invit_options", b.Html);
                b.PostBack("DocCon$Button1", "Options");
                Assert.NotNull(TreeOf(b.Html, "DocCon"));
                Assert.DoesNotContain("DocCon_invit_options", b.Html);
            }
            finally
            {
                DataTests.Exec("DELETE FROM Users WHERE userid IN (@id, 'o' || @id)", "id", id);
                DataTests.Exec("DELETE FROM \"User\" WHERE PW1 = @id", "id", id);
            }
        }

        // publicTree: anonymous, the rows of ep_Users named admin (disabled, styled by Tree_User_NodeBound); signed in,
        // the user's own rows by a N'..' literal (not Firebird SQL: none); posted, the data Users_Folder_Click kept
        // (by N'..' too: no rows, so publicTree throws). A node click and Users_permission (N'..') change nothing.
        [Fact]
        public void PublicTreeFolderAndPermission()
        {
            try
            {
                // Both rows share adminUserID n, so one DELETE removes them; isAdmin 1 and 0 pick
                // the node-user-admin and node-user classes checked below.
                DataTests.Exec("INSERT INTO ep_Users (ID, username, fname, lname, adminUserID, isAdmin) VALUES (@n, 'admin', @id, 'Boss', @n, 1)", "n", n.ToString(), "id", id);
                DataTests.Exec("INSERT INTO ep_Users (ID, username, fname, lname, adminUserID, isAdmin) VALUES (@n + 1, 'admin', @id, 'Clerk', @n, 0)", "n", n.ToString(), "id", id);
                Browser b = new Browser();
                b.Get("/test/UsersHost.aspx?pub=post_data");
                Assert.Contains("<span class=\"node-user-admin\" data-value=\"admin\">" + id + " Boss</span>", TreeOf(b.Html, "DocCon"));
                Assert.Contains("<span class=\"node-user\" data-value=\"admin\">" + id + " Clerk</span>", TreeOf(b.Html, "DocCon"));
                Assert.Contains("disabled=\"disabled\"", TreeOf(b.Html, "DocCon"));
                Assert.Contains("<img src=\"image/icon/2008/preferences.png\"", TreeOf(b.Html, "DocCon")); // relative to the page
                // Takes the digits-and-underscores value of the input just before the Boss node's
                // icon and label; that tree path is posted back as the event argument and as the
                // tree's value.
                string path = System.Text.RegularExpressions.Regex.Match(TreeOf(b.Html, "DocCon"), "value=\"([0-9_]+)\"[^>]*/><img[^>]*><span class=\"node-user-admin\" data-value=\"admin\">" + id).Groups[1].Value;
                // __EVENTTARGET naming the tree with the path as __EVENTARGUMENT acts as a click
                // on that node.
                b.PostBack("__EVENTTARGET", "DocCon$Tree_User", "__EVENTARGUMENT", path);
                Assert.Contains(id + " Boss", b.Html);
                // Users_permission is an image button, so it is posted as its .x and .y click
                // coordinates.
                b.PostBack("DocCon$Tree_User", path, "DocCon$Users_permission.x", "1", "DocCon$Users_permission.y", "1");
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM ep_Users_Folders WHERE userID = @n", "n", n.ToString()));
                // After Users_Folder, the next Refresh must fail; Assert.Throws accepts exactly
                // Exception, not a subtype.
                b.PostBack("DocCon$Users_Folder", "Folder");
                Assert.Throws<Exception>(() => b.PostBack("DocCon$Users_Refresh", "Refresh"));

                // A fresh, signed-in Browser: with ?pub=x the anonymous admin rows are not shown.
                Browser signedIn = SignIn(id, id);
                signedIn.Get("/test/UsersHost.aspx?pub=x");
                Assert.DoesNotContain(id + " Boss", signedIn.Html);
            }
            finally
            {
                DataTests.Exec("DELETE FROM ep_Users WHERE adminUserID = @n", "n", n.ToString());
                DataTests.Exec("DELETE FROM \"User\" WHERE PW1 = @id", "id", id);
            }
        }

        /// <summary>
        /// getUser answers with pid and userid null and the row's other fields under its own names,
        /// the admin flag and storage as strings ("1", "10"); an unknown kateri gives username
        /// null.
        /// </summary>
        [Fact]
        public void GetUser()
        {
            try
            {
                DataTests.Exec("INSERT INTO Users (userid, UserName, email, cellphone, firstname, lastname, active, \"ADMIN\", storage) VALUES (@id, 'ana9', 'ana@x.local', '041', 'Ana', 'Kos', 'Y', 1, '10')", "id", id);
                Assert.Equal("{\"value\":{\"pid\":null,\"userid\":null,\"emailid\":\"ana@x.local\",\"username\":\"ana9\",\"usermobile\":\"041\",\"userfirstname\":\"Ana\",\"userlastname\":\"Kos\",\"useractive\":\"Y\",\"useradmin\":\"1\",\"userstorage\":\"10\"}}",
                    new Browser().Ajax(T, "getUser", "{\"kateri\":\"" + id + "\"}"));
                Assert.Contains("\"username\":null", new Browser().Ajax(T, "getUser", "{\"kateri\":\"x" + id + "\"}"));
            }
            finally { DataTests.Exec("DELETE FROM Users WHERE userid = @id", "id", id); }
        }

        // setShare and setUser work for the session's user (papir-user) only
        [Fact]
        public void SetShareAndSetUser()
        {
            try
            {
                DataTests.Exec("INSERT INTO Users (userid, UserName, email) VALUES (@id, @id, 'old@x.local')", "id", id);
                // A new Browser has no papir-user in its session, so setShare and setUser both
                // answer "".
                Browser b = new Browser();
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "setShare", "{\"docid\":\"" + id + "\",\"userid\":\"reader9\"}"));
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "setUser", "{\"pid\":\"\",\"username\":\"x\",\"usermail\":\"x\"}"));
                b.Get("/test/SetSession.aspx?papir-user=" + id);
                // With papir-user set, setShare echoes the document id and writes a vsehperm row
                // with dostop 'share' for reader9.
                Assert.Equal("{\"value\":\"" + id + "\"}", b.Ajax(T, "setShare", "{\"docid\":\"" + id + "\",\"userid\":\"reader9\"}"));
                Assert.Equal("share", Scalar("SELECT dostop FROM vsehperm WHERE shramba = @id AND kdo = 'reader9'", "id", id));
                // a pid adds a contact under that group; none updates the session's user
                Assert.Equal("{\"value\":\"g" + id + "\"}", b.Ajax(T, "setUser", "{\"pid\":\"g" + id + "\",\"username\":\"c" + id + "\",\"usermail\":\"c@x.local\"}"));
                Assert.Equal("c@x.local", Scalar("SELECT email FROM Users WHERE userid = @u AND parent_id = @g", "u", "c" + id, "g", "g" + id));
                // With no pid, setUser answers "true" and replaces the session user's UserName and
                // email, read back joined with a space.
                Assert.Equal("{\"value\":\"true\"}", b.Ajax(T, "setUser", "{\"pid\":\"\",\"username\":\"new9\",\"usermail\":\"new@x.local\"}"));
                Assert.Equal("new9 new@x.local", Scalar("SELECT UserName || ' ' || email FROM Users WHERE userid = @id", "id", id));
            }
            finally
            {
                DataTests.Exec("DELETE FROM Users WHERE userid IN (@id, 'c' || @id)", "id", id);
                DataTests.Exec("DELETE FROM vsehperm WHERE shramba = @id", "id", id);
            }
        }

        // renameContact (an apostrophe kept), deleteGroup (only a group with an admin, by that admin; with its members), dropContact (a share
        // by a numeric source, else a copy of the user into the group; no source: nothing)
        [Fact]
        public void RenameDeleteGroupAndDropContact()
        {
            // g is the group's userid and node_id; the member row id points at it through
            // parent_id.
            string g = "g" + id;
            try
            {
                // ADMIN 0 on the member makes the first deleteGroup answer "empty".
                DataTests.Exec("INSERT INTO Users (userid, UserName, node_id, parent_id, \"ADMIN\") VALUES (@id, @id, @id, @g, 0)", "id", id, "g", g);
                DataTests.Exec("INSERT INTO Users (userid, UserName, node_id, node_type) VALUES (@g, @g, @g, 'G')", "g", g);
                // A share of id to numeric user n, which dropContact below copies to n + 1.
                DataTests.Exec("INSERT INTO vsehperm (dostop, shramba, kdo) VALUES ('share', @id, @n)", "id", id, "n", n.ToString());
                Browser b = new Browser();
                Assert.Equal("{\"value\":\"true\"}", b.Ajax(T, "renameContact", "{\"kateri\":\"" + id + "\",\"newName\":\"Bor O'Neil\"}"));
                Assert.Equal("Bor O'Neil", Scalar("SELECT FullName FROM Users WHERE userid = @id", "id", id));
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "renameContact", "{\"kateri\":\"\",\"newName\":\"x\"}"));

                // Without papir-user in the session, dropContact answers REAL_ERROR.
                Assert.Equal("{\"value\":\"REAL_ERROR\"}", b.Ajax(T, "dropContact", "{\"source\":\"" + id + "\",\"destination\":\"" + g + "\",\"username\":\"d" + id + "\",\"usermail\":\"d@x.local\"}"));
                b.Get("/test/SetSession.aspx?papir-user=" + id);
                // A numeric source copies the share: vsehperm then has a row for n + 1 on the same
                // shramba id.
                Assert.Equal("{\"value\":\"true\"}", b.Ajax(T, "dropContact", "{\"source\":\"" + n + "\",\"destination\":\"" + (n + 1) + "\",\"username\":\"\",\"usermail\":\"\"}"));
                Assert.Equal(id, Scalar("SELECT shramba FROM vsehperm WHERE kdo = @k", "k", (n + 1).ToString()));
                // A non-numeric source adds user d + id under group g with the given mail.
                Assert.Equal("{\"value\":\"true\"}", b.Ajax(T, "dropContact", "{\"source\":\"" + id + "\",\"destination\":\"" + g + "\",\"username\":\"d" + id + "\",\"usermail\":\"d@x.local\"}"));
                Assert.Equal("d@x.local", Scalar("SELECT email FROM Users WHERE userid = @u AND parent_id = @g", "u", "d" + id, "g", g));
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "dropContact", "{\"source\":\"\",\"destination\":\"" + g + "\",\"username\":\"x\",\"usermail\":\"x\"}"));

                Assert.Equal("{\"value\":\"empty\"}", b.Ajax(T, "deleteGroup", "{\"kateri\":\"" + g + "\",\"user\":\"\",\"formid\":\"\"}"));
                DataTests.Exec("UPDATE Users SET \"ADMIN\" = 1 WHERE userid = @id", "id", id);
                b.Get("/test/SetSession.aspx?papir-user=o" + id);
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "deleteGroup", "{\"kateri\":\"" + g + "\",\"user\":\"\",\"formid\":\"\"}"));
                // The session user o + id is not the group's admin, so 3 rows still name g: the
                // group by node_id, id and d + id by parent_id.
                Assert.Equal("3", Scalar("SELECT COUNT(*) FROM Users WHERE @g IN (node_id, parent_id)", "g", g));
                b.Get("/test/SetSession.aspx?papir-user=" + id);
                // As the admin id, deleteGroup removes the group and both members.
                Assert.Equal("{\"value\":\"true\"}", b.Ajax(T, "deleteGroup", "{\"kateri\":\"" + g + "\",\"user\":\"\",\"formid\":\"\"}"));
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM Users WHERE @g IN (node_id, parent_id)", "g", g));
            }
            finally
            {
                DataTests.Exec("DELETE FROM Users WHERE @g IN (node_id, parent_id) OR userid = @id", "g", g, "id", id);
                // Removes both share rows, for n and n + 1, since they share shramba id.
                DataTests.Exec("DELETE FROM vsehperm WHERE shramba = @id", "id", id);
            }
        }

        // createGroup: a live group under the user (EP_MASTER); setPermission: the user's permission on a group, once;
        // an unknown user: nothing. createSubGroup names _id unquoted (not Firebird SQL): its error answer.
        [Fact]
        public void CreateGroupAndSetPermission()
        {
            string group = null;
            try
            {
                // createGroup matches username id to this master row; the new GRPSUB group gets
                // EP__CHILDOF n.
                DataTests.Exec("INSERT INTO EP_MASTER (\"_id\", EP_USERNAME) VALUES (@n, @id)", "n", n.ToString(), "id", id);
                Browser b = new Browser();
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "createGroup", "{\"kateri_n\":\"\",\"username\":\"" + id + "\",\"formid\":\"\"}"));
                group = Scalar("SELECT \"_id\" FROM GRPSUB WHERE EP__CHILDOF = @n AND EP_DELETED = 'FALSE'", "n", n.ToString());
                Assert.NotEqual("", group);
                // An unknown username also answers "".
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "createGroup", "{\"kateri_n\":\"\",\"username\":\"x" + id + "\",\"formid\":\"\"}"));
                Assert.Equal("{\"value\":\"ERR: getData\"}", b.Ajax(T, "createSubGroup", "{\"kateri_n\":\"" + group + "\",\"username\":\"" + id + "\",\"formid\":\"\"}"));

                // Two identical calls each answer "", yet the count below shows a single
                // permission row.
                for (int i = 0; i < 2; i++)
                    Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "setPermission", "{\"folder\":\"" + group + "\",\"user\":\"" + id + "\"}"));
                // The unknown user's answer is not checked; it adds no row to the count.
                b.Ajax(T, "setPermission", "{\"folder\":\"" + group + "\",\"user\":\"x" + id + "\"}");
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM EP_PERMISSION WHERE EP_FOLDER = @g", "g", group));
            }
            finally
            {
                DataTests.Exec("DELETE FROM EP_PERMISSION WHERE EP_USER = @id", "id", id);
                DataTests.Exec("DELETE FROM GRPSUB WHERE EP__CHILDOF = @n", "n", n.ToString());
                DataTests.Exec("DELETE FROM EP_MASTER WHERE \"_id\" = @n", "n", n.ToString());
            }
        }

        // getBlogUser finds the blog, then names _id unquoted: no owner's name; deleteContact needs the session's
        // username, then names _id unquoted: ""
        [Fact]
        public void BlogUserAndDeleteContactErrorPaths()
        {
            try
            {
                // The contact's blog name is id and it hangs under master n, whose EP_USERNAME is
                // id as well.
                DataTests.Exec("INSERT INTO EP_CONTACT (\"_id\", EP_BLOGNAME, EP__CHILDOF, NAME) VALUES (@n, @id, @n, 'Owner')", "n", n.ToString(), "id", id);
                DataTests.Exec("INSERT INTO EP_MASTER (\"_id\", EP_USERNAME) VALUES (@n, @id)", "n", n.ToString(), "id", id);
                Browser b = new Browser();
                Assert.Contains("\"username\":\"\"", b.Ajax(T, "getBlogUser", "{\"kateri\":\"" + id + "\"}"));
                Assert.Contains("\"error\":", b.Ajax(T, "deleteContact", "{\"kateri\":\"1\",\"kaj\":\"\",\"kdo\":\"" + id + "\",\"formid\":\"\"}"));
                // SetSession stores username = id, after which deleteContact answers "".
                b.Get("/test/SetSession.aspx?username=" + id);
                Assert.Equal("{\"value\":\"\"}", b.Ajax(T, "deleteContact", "{\"kateri\":\"1\",\"kaj\":\"\",\"kdo\":\"" + id + "\",\"formid\":\"\"}"));
            }
            finally
            {
                DataTests.Exec("DELETE FROM EP_CONTACT WHERE \"_id\" = @n", "n", n.ToString());
                DataTests.Exec("DELETE FROM EP_MASTER WHERE \"_id\" = @n", "n", n.ToString());
            }
        }
    }
}
