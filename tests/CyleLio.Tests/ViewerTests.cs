using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

namespace Tests
{
    // The viewers and document pages: uc/ViewFolder, ViewImage, ep_ChatR, ep_Doc, ep_Invit (MariaDB prirotec_plik),
    // ep_Metadata, ep_Xdoc. Session values that the larger program sets and nothing in 002 does are set through
    // /test/SetSession.aspx; each test makes its own rows (unique ids) and removes them.
    public class ViewerTests
    {
        const string Invit = "Server=127.0.0.1;Database=prirotec_plik;User ID=cylelio;Password=cyl3lio";
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 10);
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        static string My(string sql, params object[] pairs) { return DataTests.Scalar(new MySqlConnection(Invit), sql, pairs); }

        static void AddImage(string table, string key, string fw, string javno)
        {
            MemoryStream ms = new MemoryStream();
            new Bitmap(40, 20).Save(ms, ImageFormat.Jpeg);
            DataTests.Exec("INSERT INTO " + table + " (id, fw, javno, slika, sirina, visina) VALUES (@a, @f, @j, @s, 40, 20)", "a", key, "f", fw, "j", javno, "s", ms.ToArray());
        }

        HttpResponseMessage Get(string path) { return http.GetAsync(Browser.Site + path).Result; }

        HttpResponseMessage View(string query) { return Get("/uc/ViewImage.aspx?" + query); }

        // The size of the JPEG that starts the answer (the page's markup follows it), or null.
        static Size? Image(HttpResponseMessage r)
        {
            byte[] data = r.Content.ReadAsByteArrayAsync().Result;
            if (data.Length < 2 || data[0] != 0xFF || data[1] != 0xD8) return null;
            using (Bitmap b = new Bitmap(new MemoryStream(data))) return b.Size;
        }

        static string Text(HttpResponseMessage r) { return r.Content.ReadAsStringAsync().Result; }

        // ViewFolder: without epMail the visitor goes to Default.aspx; a recipient's document opens, and Button1's recipients
        // list takes its error path (the given getTable calls name no table: "SELECT  FROM  WHERE WHERE ...").
        [Fact]
        public void ViewFolderOpensAndListsNoRecipients()
        {
            Browser b = new Browser();
            b.Get("/uc/ViewFolder.aspx");
            Assert.Equal(Browser.Site + "/Default.aspx", b.Url);
            b.Get("/test/SetSession.aspx?epMail=" + id + "@x.local");
            b.Get("/uc/ViewFolder.aspx?url=" + id + "@x.local&pik=inv" + id);
            Assert.Contains("id=\"DocTree", b.Html);
            b.PostBack("DocDoc_Button1", "Recipients", "ediinv", "inv" + id);
            Assert.DoesNotContain("id=\"DataList1", b.Html);
        }

        // ViewImage: images (?i=) inline or as a download, to their owner (fw), the public (javno) or an administrator only;
        // static text (?s=) and documents (?d=) also to the shared (skupno); without odprt_plan the visitor goes to Login.aspx.
        [Fact]
        public void ViewImageServesOnlyToOwnerPublicSharedOrAdmin()
        {
            try
            {
                AddImage("ssb_images", "o" + id, "fw" + id, "0");
                AddImage("ssb_images", "p" + id, "other", "1");
                DataTests.Exec("INSERT INTO documents_static (id, fw, javno, skupno, vsebina) VALUES (@a, 'other', '0', '1', 'shared text')", "a", "s" + id);
                DataTests.Exec("INSERT INTO documents_static (id, fw, javno, skupno, vsebina) VALUES (@a, 'other', '0', '0', 'closed text')", "a", "c" + id);
                DataTests.Exec("INSERT INTO documents (id, fw, javno, skupno, fname, velikost, data) VALUES (@a, 'other', '0', '0', 'f.txt', 5, @d)", "a", "d" + id, "d", Encoding.ASCII.GetBytes("hello"));

                Assert.EndsWith("/uc/Login.aspx", View("i=o" + id + "&n=a.jpg").RequestMessage.RequestUri.AbsolutePath);
                Get("/test/SetSession.aspx?odprt_plan=1&administrator=false");
                Assert.NotNull(Image(View("i=p" + id + "&n=p.jpg"))); // no tkadminAdvanced: the public image only
                Assert.Null(Image(View("i=o" + id + "&n=a.jpg")));
                Get("/test/SetSession.aspx?tkadminAdvanced=fw" + id);
                HttpResponseMessage r = View("i=o" + id + "&n=a.jpg");
                Assert.Equal(new Size(40, 20), Image(r));
                Assert.Equal("inline; filename=a.jpg", r.Content.Headers.ContentDisposition.ToString());
                r = View("i=o" + id + "&n=a.jpg&u=d");
                Assert.Equal("application/octet-stream", r.Content.Headers.ContentType.MediaType);
                Assert.Equal("attachment; filename=a.jpg", r.Content.Headers.ContentDisposition.ToString());
                Assert.NotNull(Image(View("i=p" + id + "&n=p.jpg")));
                Assert.StartsWith("shared text", Text(View("s=s" + id)));
                Assert.DoesNotContain("closed text", Text(View("s=c" + id)));
                Assert.DoesNotContain("hello", Text(View("d=d" + id)));

                Get("/test/SetSession.aspx?tkadminAdvanced=someone");
                Assert.Null(Image(View("i=o" + id + "&n=a.jpg")));
                Get("/test/SetSession.aspx?administrator=true");
                Assert.NotNull(Image(View("i=o" + id + "&n=a.jpg")));
                Assert.StartsWith("closed text", Text(View("s=c" + id)));
                Assert.Equal("hello", Text(View("d=d" + id)));
            }
            finally
            {
                DataTests.Exec("DELETE FROM ssb_images WHERE id IN (@a, @b)", "a", "o" + id, "b", "p" + id);
                DataTests.Exec("DELETE FROM documents_static WHERE id IN (@a, @b)", "a", "s" + id, "b", "c" + id);
                DataTests.Exec("DELETE FROM documents WHERE id = @a", "a", "d" + id);
            }
        }

        // ViewImage previews: ?p= takes its error path (the given filter gives "WHERE id = '..' id") and serves noimage.jpg;
        // from the archive (&a=) the image, its square crop (&w=) and, for another user, nothing.
        [Fact]
        public void ViewImagePreviews()
        {
            try
            {
                AddImage("ssb_images", "v" + id, "fw" + id, "1");
                AddImage("ssb_images_arhiv", "v" + id, "fw" + id, "0");
                Get("/test/SetSession.aspx?odprt_plan=1&administrator=false&tkadminAdvanced=fw" + id);
                Assert.Equal(new Size(64, 64), Image(View("p=v" + id)));
                Assert.Equal(new Size(40, 20), Image(View("p=v" + id + "&a=1")));
                Assert.Equal(new Size(20, 20), Image(View("p=v" + id + "&a=1&w=1")));
                Assert.Equal(new Size(64, 64), Image(View("p=none" + id + "&a=1")));
                Get("/test/SetSession.aspx?tkadminAdvanced=someone");
                Assert.Null(Image(View("p=v" + id + "&a=1")));
            }
            finally
            {
                DataTests.Exec("DELETE FROM ssb_images WHERE id = @a", "a", "v" + id);
                DataTests.Exec("DELETE FROM ssb_images_arhiv WHERE id = @a", "a", "v" + id);
            }
        }

        // ViewImage ?x=: the session's document (tkabsid) as info, print, file, picture (owner or administrator), pdf, docnum; close echoes ?n=.
        [Fact]
        public void ViewImageSessionDocument()
        {
            try
            {
                DataTests.Exec("INSERT INTO documents (id, fw, fname, velikost, data, opis) VALUES (@a, @f, 'f.txt', 5, @d, '<p>about</p>')", "a", "x" + id, "f", "fw" + id, "d", Encoding.ASCII.GetBytes("hello"));
                Get("/test/SetSession.aspx?odprt_plan=1&administrator=false&tkadminAdvanced=fw" + id + "&tkabsid=x" + id);
                Assert.StartsWith("<html><body><p>about</p>", Text(View("x=info")));
                Assert.StartsWith("<html><head></head><body onload=\"window.print();\"><div><p>about</p>", Text(View("x=print")));
                Assert.StartsWith("<html><body><div id=\"docnum\">a&amp;b</div>", Text(View("x=close&n=a%26b")));
                HttpResponseMessage r = View("x=file");
                Assert.Equal("hello", Text(r));
                Assert.Equal("attachment; filename=f.txt", r.Content.Headers.ContentDisposition.ToString());
                r = View("x=pdf");
                Assert.Equal("application/pdf", r.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("hello", Text(r));
                Assert.StartsWith("hello", Text(View("x=slika")));
                string page = Text(View("x=docnum"));
                Assert.Contains("value=\"x" + id + "\"", page);
                Assert.Contains("<div id=\"doccon\"><p>about</p></div>", page);
                Get("/test/SetSession.aspx?tkadminAdvanced=someone");
                Assert.DoesNotContain("hello", Text(View("x=slika")));
            }
            finally
            {
                DataTests.Exec("DELETE FROM documents WHERE id = @a", "a", "x" + id);
            }
        }

        // ViewImage AJAX: ViewImage.refreshContent(kateri) as the page's script sends it gives the name's file name ("" when unknown).
        [Fact]
        public void RefreshContentGivesFileName()
        {
            try
            {
                DataTests.Exec("INSERT INTO imena (id1, fname) VALUES (@a, 'pic.jpg')", "a", "n" + id);
                Get("/test/SetSession.aspx?odprt_plan=1");
                Assert.Contains("refreshContent: function (kateri, callback)", Text(Get("/uc/ViewImage.aspx")));
                foreach (string[] c in new[] { new[] { "n" + id, "pic.jpg" }, new[] { "none", "" } })
                {
                    HttpRequestMessage q = new HttpRequestMessage(HttpMethod.Post, Browser.Site + "/ajaxpro/CyleLio.uc.ViewImage,CyleLio.ashx")
                    { Content = new StringContent("{\"kateri\":\"" + c[0] + "\"}", Encoding.UTF8, "text/plain") };
                    q.Headers.Add("X-Ajax-Method", "refreshContent");
                    Assert.Equal("{\"value\":\"" + c[1] + "\"}", Text(http.SendAsync(q).Result));
                }
            }
            finally
            {
                DataTests.Exec("DELETE FROM imena WHERE id1 = @a", "a", "n" + id);
            }
        }

        // ep_ChatR: the chat mode from the session (isLog, crPlayer, userType) and the invitation's users (PKC, RDB$SEC_STRINGS);
        // without ?user= the invitation's main user (getMainUser) fills the user field.
        [Theory]
        [InlineData("isLog=bob@{0}&crPlayer=x&userType=t", "bob@{0}", "bob@{0}", "MLP")]
        [InlineData("isLog=ann@{0}&crPlayer=bob{0}&userType=t", "bob@{0}", "bob@{0}", "MLP")]
        [InlineData("isLog=ann@{0}&crPlayer=carl&userType=dan{0}", "dan@{0}", "dan@{0}", "MLDA")]
        [InlineData("isLog=ann@{0}&crPlayer=carl&userType=t", "dan@{0}", "dan@{0}", "ONLY")]
        [InlineData("isLog=ann@{0}&crPlayer=dan@{0}&userType=t", "dan@{0}", "dan@{0}", "")]
        [InlineData("isLog=ann@{0}&crPlayer=carl&userType=t", "", "bob@{0}", "ONLY")]
        [InlineData("isLog=ann@{0}&crPlayer=bob{0}&userType=t", "", "bob@{0}", "MLP")]
        public void ChatModeForInvitationAndUser(string session, string user, string shownUser, string mode)
        {
            try
            {
                DataTests.Exec("INSERT INTO RDB$SEC_STRINGS (RDB$SEC_STRING) VALUES (@a)", "a", "i" + id + ":<ASPRPADV><docnon>");
                DataTests.Exec("INSERT INTO PKC (PK, LAST_NAME, EMAIL, PARLANG) VALUES (@a, @b, @c, @d)", "a", id, "b", "bob" + id, "c", "bob@" + id, "d", "dia" + id);
                DataTests.Exec("INSERT INTO PKC (PK, LAST_NAME, PERMIS) VALUES (@a, @b, @c)", "a", id, "b", "dia" + id, "c", "bob@" + id);
                DataTests.Exec("INSERT INTO PKC (PK, LAST_NAME, EMAIL, ISFIXED, LEVELR) VALUES (@a, @b, @c, 'PRIVATE', @d)", "a", id, "b", "dan" + id, "c", "dan@" + id, "d", "ann@" + id);
                DataTests.Exec("INSERT INTO ENOTA (ENOTA, LAST_NAME) VALUES (@a, @b)", "a", "i" + id, "b", "bob" + id);
                Browser b = new Browser();
                b.Get("/test/SetSession.aspx?" + string.Format(session, id));
                b.Get("/uc/ep_ChatR.aspx?invid=i" + id + (user == "" ? "" : "&user=" + string.Format(user, id)));
                Assert.Equal(new[] { string.Format(shownUser, id), mode }, new[] { Field(b.Html, "user"), Field(b.Html, "chmode") });
            }
            finally
            {
                DataTests.Exec("DELETE FROM PKC WHERE PK = @a", "a", id);
                DataTests.Exec("DELETE FROM ENOTA WHERE ENOTA = @a", "a", "i" + id);
                DataTests.Exec("DELETE FROM RDB$SEC_STRINGS WHERE RDB$SEC_STRING STARTING @a", "a", "i" + id + ":");
            }
        }

        // ep_ChatR without a signed-in session sends the visitor to Login.aspx.
        [Fact]
        public void ChatWithoutSessionGoesToLogin()
        {
            Assert.EndsWith("/uc/Login.aspx", Get("/uc/ep_ChatR.aspx?invid=i" + id).RequestMessage.RequestUri.AbsolutePath);
        }

        // ep_Doc: a known code (CalbeLorDocset) or a checked table name leads to the document lookup, whose given SQL
        // ("select scomessageid, * from ...") takes its error path to ep_Msg.aspx; a bad code or name goes to Default.aspx.
        [Theory]
        [InlineData("", "/Default.aspx")]
        [InlineData("cod=abc", "/Default.aspx")]
        [InlineData("tabName=bad-name&pk=1", "/Default.aspx")]
        [InlineData("cod={0}&pk=5", "/uc/ep_Msg.aspx?id=5")]
        [InlineData("tabName=documents&pk=x", "/uc/ep_Msg.aspx?id=x")]
        public void DocResolvesCodeOrName(string query, string target)
        {
            int cod = new Random().Next(100000, 999999999);
            try
            {
                DataTests.Exec("INSERT INTO CalbeLorDocset (dbser, dbcod) VALUES ('documents', @c)", "c", cod);
                Browser b = new Browser();
                b.Get("/test/SetSession.aspx?connstring=");
                b.Get("/uc/ep_Doc.aspx?" + string.Format(query, cod));
                Assert.EndsWith(target, b.Url);
            }
            finally
            {
                DataTests.Exec("DELETE FROM CalbeLorDocset WHERE dbcod = @c", "c", cod);
            }
        }

        // ep_Invit on prirotec_plik: owner o'<id> (a name with an apostrophe) has 11 invitations (users on the first three; one user hides its delete button),
        // and is the scene of one invitation of another user (the "for me" tab).
        string[] MakeInvitations()
        {
            string[] ids = new string[12];
            for (int i = 0; i < 12; i++)
            {
                object[] pairs = { "u", i < 11 ? "o'" + id : "x" + id, "s", i < 11 ? "s" + i + id : "o'" + id };
                My("INSERT INTO P_Invit (USER_ID, SCENE_UID) VALUES (@u, @s)", pairs);
                ids[i] = My("SELECT ID FROM P_Invit WHERE USER_ID = @u AND SCENE_UID = @s", pairs);
            }
            foreach (string[] u in new[] { new[] { "0", "a" }, new[] { "0", "b" }, new[] { "1", "c" }, new[] { "2", "d" }, new[] { "2", "e" }, new[] { "11", "f" } })
                My("INSERT INTO P_Invit_User (INVIT_ID, USER_ID) VALUES (@i, @u)", "i", ids[int.Parse(u[0])], "u", u[1] + id);
            return ids;
        }

        void DropInvitations()
        {
            My("DELETE FROM P_Invit_User WHERE USER_ID LIKE @u", "u", "%" + id);
            My("DELETE FROM P_Invit WHERE USER_ID LIKE @u", "u", "%" + id);
        }

        static string Rows(string html) { return string.Join(" ", Regex.Matches(html, "<td>(\\d+)</td><td>[^<]*</td>|<td>(\\w)[0-9a-f]{10}</td>").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value)); }

        [Fact]
        public void InvitGridDeletesClickedUserAndInvitation()
        {
            try
            {
                string[] i = MakeInvitations();
                Browser b = new Browser();
                b.Get("/test/SetSession.aspx?InvitId=o'" + id);
                b.Get("/uc/ep_Invit.aspx");
                Assert.StartsWith(i[0] + " a b " + i[1] + " c " + i[2] + " d e " + i[3] + " ", Rows(b.Html));
                Assert.DoesNotContain("GridView1$ctl03$gvUsers$ctl02$imgDelete", b.Html);
                b.PostBack("GridView1$ctl04$gvUsers$ctl03$imgDelete.x", "1", "GridView1$ctl04$gvUsers$ctl03$imgDelete.y", "1");
                Assert.StartsWith(i[0] + " a b " + i[1] + " c " + i[2] + " d " + i[3] + " ", Rows(b.Html));
                b.PostBack("GridView1$ctl03$imgEdit.x", "1", "GridView1$ctl03$imgEdit.y", "1");
                Assert.Equal("0", My("SELECT COUNT(*) FROM P_Invit WHERE ID = @i", "i", i[1]));
                Assert.Equal("0", My("SELECT COUNT(*) FROM P_Invit_User WHERE USER_ID = @u", "u", "c" + id));
                Assert.StartsWith(i[0] + " a b " + i[2] + " d " + i[3] + " ", Rows(b.Html));
            }
            finally
            {
                DropInvitations();
            }
        }

        // ep_Invit: the tabs (Button7 mine, Button8 for me: no delete buttons), paging, and ?dId= (one scene's invitation).
        [Fact]
        public void InvitTabsPagingAndOneScene()
        {
            try
            {
                string[] i = MakeInvitations();
                Browser b = new Browser();
                b.Get("/test/SetSession.aspx?InvitId=o'" + id);
                b.Get("/uc/ep_Invit.aspx");
                b.PostBack("__EVENTTARGET", "GridView1", "__EVENTARGUMENT", "Page$2");
                Assert.Equal(i[10], Rows(b.Html));
                b.PostBack("Button8", "Invited");
                Assert.Equal(i[11] + " f", Rows(b.Html));
                Assert.DoesNotContain("imgEdit", b.Html);
                b.PostBack("Button7", "My invitations");
                Assert.StartsWith(i[0] + " a b ", Rows(b.Html));
                Assert.Contains("imgEdit", b.Html);
                b.Get("/uc/ep_Invit.aspx?dId=s2" + id);
                Assert.Equal(i[2] + " d e", Rows(b.Html));
                Assert.DoesNotContain("Button7", b.Html);
                b.Get("/uc/ep_Invit.aspx?dId=none");
                Assert.Equal("", Rows(b.Html));
            }
            finally
            {
                DropInvitations();
            }
        }

        static string Field(string html, string name)
        {
            Match m = Regex.Match(html, "<(?:input|textarea|span)[^>]*id=\"" + name + "\"[^>]*>([^<]*)");
            Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
            return (v.Success ? v.Groups[1].Value : m.Groups[1].Value).Trim();
        }

        // ep_Metadata: a tree item's metadata with its author and date; Button5 (shown to the author only) saves them,
        // or says that it failed.
        [Fact]
        public void MetadataShowsAndSavesForAuthor()
        {
            try
            {
                DataTests.Exec("INSERT INTO TREE (PK, PARENT, DESCRIPTION, COMMENT, TAGS, CREATED_BY, CREATED_DATE) VALUES (@a, 'f', 'd1', 'c1', 't1', @u, '2024-05-06 07:08:09')", "a", "m" + id, "u", "u" + id);
                DataTests.Exec("INSERT INTO TREE (PK, PARENT, DESCRIPTION, CREATED_BY) VALUES (@a, 'f', 'd2', 'someone')", "a", "n" + id);
                Browser b = new Browser();
                b.Get("/test/SetSession.aspx?perm=1&user=u" + id);
                b.Get("/uc/ep_Metadata.aspx?P=m" + id);
                Assert.Equal(new[] { "d1", "c1", "t1", "u" + id, "m" + id }, new[] { "DESCRIPTION", "COMMENT", "TAGS", "CREATED_BY", "PK" }.Select(n => Field(b.Html, n)));
                Assert.StartsWith("05/06/2024", Field(b.Html, "CREATED_DATE"));
                b.PostBack("DESCRIPTION", "d new", "COMMENT", "c new", "TAGS", "a&b", "Button5", "Save");
                Assert.Equal(new[] { "Metadata gespeichert!", "m" + id }, new[] { Field(b.Html, "Label1"), Field(b.Html, "PK") });
                EpxDB.metaData md = new EpxDB().getMetaData("m" + id);
                Assert.Equal(new[] { "d new", "c new", "a%26b" }, new[] { md.DESCRIPTION, md.COMMENT, md.TAGS });
                // a description longer than TREE holds is not saved: the page says so and keeps the item's PK
                b.PostBack("DESCRIPTION", new string('x', 303), "Button5", "Save");
                Assert.Equal(new[] { "Fehler!", "m" + id }, new[] { Field(b.Html, "Label1"), Field(b.Html, "PK") });
                Assert.Equal("d new", new EpxDB().getMetaData("m" + id).DESCRIPTION);

                b.Get("/uc/ep_Metadata.aspx?P=n" + id);
                Assert.Equal("d2", Field(b.Html, "DESCRIPTION"));
                Assert.DoesNotContain("Button5", b.Html);
                b.Get("/uc/ep_Metadata.aspx?P=none" + id);
                Assert.Equal(new[] { "", "" }, new[] { Field(b.Html, "PK"), Field(b.Html, "DESCRIPTION") });
                Assert.DoesNotContain("Button5", b.Html);
            }
            finally
            {
                DataTests.Exec("DELETE FROM TREE WHERE PK IN (@a, @b)", "a", "m" + id, "b", "n" + id);
            }
        }

        // ep_Xdoc's rows (bound by the test-only /test/XdocHost.aspx as Button1 binds an invoice's documents, which the given
        // SQL can't fetch here) open the archive with the invoice and the row's document, as whole script strings.
        [Fact]
        public void XdocRowOpensArchive()
        {
            string html = new Browser().Get("/test/XdocHost.aspx?invoice=O'Neil 7&rows=d1");
            Assert.Equal("openEdiArchive('DOCDOC','O\\u0027Neil 7','d1')", WebUtility.HtmlDecode(Regex.Match(html, "onclick=\"([^\"]*)\"").Groups[1].Value));
        }

        // ep_Xdoc: the document and its partner frame, and Button1's list of the invoice's documents, take their error path:
        // the given getTable calls give "... FROM inffa WHERE and ...".
        [Fact]
        public void XdocTakesItsErrorPath()
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?userId=u" + id);
            b.Get("/uc/ep_Xdoc.aspx?oid=o" + id + "&invoice=i" + id);
            Assert.Equal(new[] { "", "" }, new[] { Field(b.Html, "P_PK"), Field(b.Html, "ediinv") });
            Assert.Contains("<iframe id=\"myframe\">", b.Html);
            b.PostBack("DocDoc_Button1", "Documents", "ediinv", "i" + id);
            Assert.DoesNotContain("id=\"DataList1", b.Html);
        }
    }
}
