using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.DataTests;

namespace Tests
{
    // The documents tree uc/ep_Tree.ascx, hosted by uc/ViewFolder.aspx (session epMail). Its public folderTree
    // and publicTree, which nothing in 002 calls, run through the test page /test/TreeHost.aspx (the larger program's host).
    // AJAX calls go to the AjaxPro handler as the page's script sends them. Session values that the larger program sets
    // (the RSA key parts with the kdo cookie they decrypt among them) are set through /test/SetSession.aspx.
    public class TreeTests : IDisposable
    {
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 10);
        string User { get { return "u" + id; } }
        string[] IU { get { return new[] { "id", id, "u", User }; } }
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient http;
        string ajaxUrl = "/ajaxpro/CyleLio.uc.ep_Tree,CyleLio.ashx";

        public TreeTests() { http = new HttpClient(new HttpClientHandler { CookieContainer = cookies }); }


        // each test's rows carry its id: removed after it
        public void Dispose()
        {
            foreach (string t in new[] { "dokumenti WHERE id STARTING WITH @id OR registar = @id", "TREE_DOC WHERE NAZIV = @id", "enote WHERE sifra_enota STARTING WITH @id",
                "podatki WHERE id STARTING WITH @id OR kdo = 'u' || @id", "podatkitemp WHERE id STARTING WITH @id OR kdo = 'u' || @id", "preistecitudi WHERE shramba STARTING WITH @id",
                "vsehperm WHERE shramba STARTING WITH @id", "izvajalci WHERE idt = 'u' || @id", "pot_predmet WHERE id = @id",
                "PKC WHERE PK = @id", "ENOTA WHERE SPOSOBNOST_IZDELKA = @id", "documents WHERE id STARTING WITH @id" })
                Exec("DELETE FROM " + t, "id", id);
        }

        static string V(string value) { return "{\"value\":\"" + value + "\"}"; }

        // The page's script: ep_Tree.<method>(args) posts the arguments (name, value, ...) as JSON with X-Ajax-Method.
        string Ajax(string method, params string[] args)
        {
            string json = "{" + string.Join(",", Enumerable.Range(0, args.Length / 2).Select(i => "\"" + args[2 * i] + "\":\"" + args[2 * i + 1] + "\"")) + "}";
            var request = new HttpRequestMessage(HttpMethod.Post, Browser.Site + ajaxUrl) { Content = new StringContent(json, Encoding.UTF8, "text/plain") };
            request.Headers.Add("X-Ajax-Method", method);
            return http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        string Get(string path) { return http.GetAsync(Browser.Site + path).Result.Content.ReadAsStringAsync().Result; }

        // html's form posted back to path with its hidden fields and the given ones
        HttpResponseMessage Post(string path, string html, params string[] nv)
        {
            var fields = Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)))
                .Concat(Enumerable.Range(0, nv.Length / 2).Select(i => new KeyValuePair<string, string>(nv[2 * i], nv[2 * i + 1])));
            return http.PostAsync(Browser.Site + path, new FormUrlEncodedContent(fields)).Result;
        }

        string PostBack(string path, string html, params string[] nv) { return Post(path, html, nv).Content.ReadAsStringAsync().Result; }

        // Signed in as User: the session's RSA key parts (posted: they hold markup) and the kdo cookie, with the given values.
        void SignIn(string session)
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                string key = rsa.ToXmlString(true), half = key.Substring(0, key.Length / 2);
                string body = "keyPrivat1=" + Uri.EscapeDataString(half) + "&keyPrivat2=" + Uri.EscapeDataString(key.Substring(half.Length));
                http.PostAsync(Browser.Site + "/test/SetSession.aspx?" + session, new StringContent(body, Encoding.UTF8, "text/plain")).Wait();
                cookies.Add(new Uri(Browser.Site), new Cookie("kdo", Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(User), false))));
                cookies.Add(new Uri(Browser.Site), new Cookie("ime", "Folder" + id));
            }
        }

        static Browser Host(string session, string url)
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?" + session);
            b.Get(url);
            return b;
        }

        string[] Nodes(string html)
        {
            return Regex.Matches(html, "data-value=\"[^\"]*\"><a[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).Where(t => t.Contains(id)).ToArray();
        }

        const string Search = "DocTree$SearchButton.x";

        [Fact]
        public void PageLoadMenuOwnerColumnAndOptions()
        {
            Browser b = Host("epMail=a@b.c", "/uc/ViewFolder.aspx?public=yes");
            // the tree menu, and the page's script object through which it calls the AJAX methods
            Assert.Contains("DocTree$SearchBox", b.Html);
            ajaxUrl = Regex.Match(b.Html, "renameObject: function \\(kateri, newName, callback\\) \\{ return ajaxMethodCall\\(\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal(V(""), Ajax("renameObject", "kateri", "", "newName", "x"));
            // the search's SQL (GLOB) is not Firebird SQL: the grid opens empty in the tree's place; Owner with ?public=yes
            b.PostBack("DocTree$SearchBox", "Plan", Search, "1", "DocTree$SearchButton.y", "1");
            Assert.Contains("<th>Owner</th>", b.Html);
            Assert.DoesNotContain("id=\"DocTree_Tree_Doc\"", b.Html);
            Assert.DoesNotContain("<td>", b.Html.Substring(b.Html.IndexOf("id=\"DocTree_Tree_Grid\"")));
            b.Get("/uc/ViewFolder.aspx");
            Assert.DoesNotContain("<th>Owner</th>", b.PostBack("DocTree$SearchBox", "Plan", Search, "1", "DocTree$SearchButton.y", "1"));
            // an empty search box searches nothing
            b.Get("/uc/ViewFolder.aspx");
            Assert.DoesNotContain("DocTree_Tree_Grid", b.PostBack("DocTree$SearchBox", "", Search, "1", "DocTree$SearchButton.y", "1"));
            // Button1 shows the search options, then hides them
            Assert.Contains("All types", b.PostBack("DocTree$Button1", "Options"));
            Assert.DoesNotContain("All types", b.PostBack("DocTree$Button1", "Options"));
            // ?appmenu=yes hides the menu
            Assert.DoesNotContain("DocTree$SearchBox", b.Get("/uc/ViewFolder.aspx?appmenu=yes"));
        }

        [Fact]
        public void RefreshAndNewFolderTakeTheirErrorPaths()
        {
            Exec("INSERT INTO dokumenti (id, naziv, deleted, closed_user) VALUES (@id, @id, 0, '0')", "id", id);
            Browser b = Host("epMail=a@b.c", "/uc/ViewFolder.aspx");
            // Tree_Refresh's SQL casts to nvarchar (not Firebird SQL): an empty tree
            Assert.Empty(Nodes(b.PostBack("DocTree$Tree_Refresh", "Refresh")));
            // a new folder through two_base.procedure.p_foldertrigger (not Firebird SQL): none, an empty tree
            Assert.Empty(Nodes(b.PostBack("DocTree$Tree_Folder", "New folder")));
            Assert.Equal(V("ERR: getData"), Ajax("createFolder", "kateri_n", "", "username", User, "formid", "qDValidation"));
            Assert.Equal(V("ERR: getData"), Ajax("createSubFolder", "kateri_n", "5", "username", User, "formid", "f"));
            // no form id: caught, ""
            Assert.Equal(V(""), Ajax("createFolder", "kateri_n", "", "username", User));
        }

        [Fact]
        public void PublicTreeWithNodeLooks()
        {
            int r = new Random().Next(100000000, 999999999);
            string n = r.ToString(), n1 = (r + 1).ToString();
            Exec("INSERT INTO TREE_DOC (TREE_DOX_ID, NAZIV, EXT, TIP, SEQ) VALUES (@n, @id, '', 'Data_Doc', 1)", "n", n, "id", id);
            Exec("INSERT INTO TREE_DOC (TREE_DOX_ID, ID_MASTER, NAZIV, EXT, TIP, SEQ) VALUES (@n1, @n, @id, '.pdf', 'Data_Doc', 2)", "n1", n1, "n", n, "id", id);
            Exec("INSERT INTO TREE_DOC (TREE_DOX_ID, ID_MASTER, NAZIV, EXT, TIP, SEQ) VALUES (@n2, @n, @id, '.txt', 'R', 3)", "n2", (r + 2).ToString(), "n", n, "id", id);
            Exec("INSERT INTO dokumenti (id, naziv, tree, registar) VALUES (@n1, 'Plan', 'f', @id)", "n1", n1, "id", id);
            // the default document types: the tree from TREE_DOC by ID_MASTER, each node with the default look
            Browser b = Host("TreeType=X&username=" + User, "/test/TreeHost.aspx?pub=0");
            Assert.Equal(new[] { id, id + ".pdf" }, Nodes(b.Html));
            Assert.Contains(" /><img src=\"images/tree/folder.gif\" alt=\"\" /><span class=\"TreeNode\" data-value=\"" + n1 + "\"", b.Html);
            // no folder given: the user's own types from the session
            b.Get("/test/SetSession.aspx?" + User + "-DocTypes=" + Uri.EscapeDataString("'R'"));
            Assert.Equal(new[] { id + ".txt" }, Nodes(b.Get("/test/TreeHost.aspx?pub=")));
            // the automatic view (TreeType DOC, CollapseAll): a node filed under the user's code is marked auto, others disabled
            b = Host("TreeType=DOC&CollapseAll=1&code=" + id, "/test/TreeHost.aspx?pub=0");
            Assert.Contains("<img src=\"images/tree/auto.gif\" alt=\"\" /><span class=\"TreeNode TreeNodeAuto\" data-value=\"" + n1 + "\"><a", b.Html);
            Assert.Contains("<span disabled=\"disabled\" class=\"TreeNode TreeNodeAuto\" data-value=\"" + n + "\">" + id + "</span>", b.Html);
        }

        [Fact]
        public void FolderTreeOfUnits()
        {
            // the root's row after a child's, the root's own parent not in the tree
            Exec("INSERT INTO enote VALUES (@id || 'a', @id, @id || 'a')", "id", id);
            Exec("INSERT INTO enote VALUES (@id, 'x' || @id, @id)", "id", id);
            Exec("INSERT INTO enote VALUES (@id || 'b', @id, @id || 'b')", "id", id);
            Browser b = Host("TreeType=X", "/test/TreeHost.aspx?folder=" + id);
            Assert.Equal(new[] { id, id + "a", id + "b" }, Nodes(b.Html));
            // the unit's menu on the root, the folder menu below it
            Assert.Contains("data-contextmenu=\"Tree_Doc_MenuNew\" data-value=\"" + id + "\"", b.Html);
            Assert.Contains("data-contextmenu=\"Tree_Doc_MenuFolder\" data-value=\"" + id + "a\"", b.Html);
            // an unknown unit: no tree
            Assert.DoesNotContain("data-value=\"x" + id, b.Get("/test/TreeHost.aspx?folder=x" + id));
        }

        [Fact]
        public void DownloadTheDocumentInPPK()
        {
            Exec("INSERT INTO dokumenti (id, naziv, ext, velikost, tip, image, image_orig) VALUES (@id, 'Scan', '.jpg', 999, '1', 'IMAGEBYTES', 'ORIG')", "id", id);
            Exec("INSERT INTO dokumenti (id, naziv, ext, velikost, tip, image, image_orig) VALUES (@id || 'p', 'Plan.pdf', '.pdf', 4, '2', 'X', 'PDF!')", "id", id);
            Get("/test/SetSession.aspx?epMail=a@b.c");
            // an image (tip 1): its image, named with its extension, with its length; another document: its original
            HttpResponseMessage r = Post("/uc/ViewFolder.aspx", Get("/uc/ViewFolder.aspx"), "DocTree$P_PK", id, "DocTree$ButDown", "Download");
            Assert.Equal("IMAGEBYTES", r.Content.ReadAsStringAsync().Result);
            Assert.Equal("Scan.jpg", r.Content.Headers.ContentDisposition.FileName);
            Assert.Equal(10, r.Content.Headers.ContentLength);
            Assert.Equal("PDF!", PostBack("/uc/ViewFolder.aspx", Get("/uc/ViewFolder.aspx"), "DocTree$P_PK", id + "p", "DocTree$ButDown", "Download"));
            // an unknown id: the page again
            Assert.Contains("DocTree$ButDown", PostBack("/uc/ViewFolder.aspx", Get("/uc/ViewFolder.aspx"), "DocTree$P_PK", "x" + id, "DocTree$ButDown", "Download"));
        }

        [Fact]
        public void DeleteCheckedNodes()
        {
            string n = new Random().Next(100000000, 999999999).ToString();
            Exec("INSERT INTO TREE_DOC (TREE_DOX_ID, NAZIV, EXT, TIP, SEQ) VALUES (@n, @id, '', 'Data_Doc', 1)", "n", n, "id", id);
            Exec("INSERT INTO podatkitemp (id, pformid, kdo) VALUES (@id, @u, @u)", IU);
            Exec("INSERT INTO podatki (id, kdo, pformid, aktiven) VALUES (@n, @u, @id, 1)", "n", n, "id", id, "u", User);
            SignIn("TreeType=X&username=" + User + "&direktorij_Skupni_dostop=0&tree_pathDok=5");
            string html = Get("/test/TreeHost.aspx?pub=0");
            string path = Regex.Match(html, "value=\"([0-9_]+)\" /><img[^>]*/><span class=\"TreeNode\" data-value=\"" + n + "\"").Groups[1].Value;
            // not the shared folders view: the checked item goes through deleteObject; the tree is refreshed (its SQL's error path: empty)
            Assert.Empty(Nodes(PostBack("/test/TreeHost.aspx?pub=0", html, "DocTree$Tree_Doc", path, "DocTree$ButDelete", "Delete")));
            Assert.Equal("0", Scalar("SELECT aktiven FROM podatki WHERE id = @n", "n", n));
            Assert.Equal(id, Scalar("SELECT id FROM podatkitemp WHERE id = @id", "id", id));
            // the shared view: a checked folder goes through deleteFolder (form id: the user name box)
            Get("/test/SetSession.aspx?direktorij_Skupni_dostop=1");
            PostBack("/test/TreeHost.aspx?pub=0", Get("/test/TreeHost.aspx?pub=0"), "DocTree$Tree_Doc", path, "DocTree$Tree_Delete", "Delete");
            Assert.Equal("", Scalar("SELECT id FROM podatkitemp WHERE id = @id", "id", id));
        }

        [Fact]
        public void DropAndRenameDocuments()
        {
            Exec("INSERT INTO dokumenti (id, naziv, tree, closed_user) VALUES (@id || '1', 'A', 'old', @u)", IU);
            Exec("INSERT INTO dokumenti (id, naziv, tree, closed_user, registar) VALUES (@id || '2', 'B', 'old', @u, 'r')", IU);
            Exec("INSERT INTO dokumenti (id, naziv, tree, closed_user) VALUES (@id || '3', 'C', 'old', 'o' || @id)", "id", id);
            Exec("INSERT INTO pot_predmet VALUES (@id, @u)", IU);
            // no session: caught
            Assert.Equal(V("TapakaErr"), Ajax("dropObject", "source", id + "2", "destination", id, "dest_view", "1"));
            SignIn("user_id=" + User + "&docFilter=1");
            // view 1, filtered: only into the user's own case (pot_predmet), the register cleared
            Assert.Equal(V(""), Ajax("dropObject", "source", id + "2", "destination", "x" + id, "dest_view", "1"));
            Assert.Equal(V("OK"), Ajax("dropObject", "source", id + "2", "destination", id, "dest_view", "1"));
            Assert.Equal(id + "|", Scalar("SELECT tree || '|' || COALESCE(registar, '') FROM dokumenti WHERE id = @id || '2'", "id", id));
            // view 2: into the user's private folder; no document: ""
            Assert.Equal(V("OK"), Ajax("dropObject", "source", id + "1", "destination", "f2", "dest_view", "2"));
            Assert.Equal("f2", Scalar("SELECT tree FROM dokumenti WHERE id = @id || '1'", "id", id));
            Assert.Equal(V(""), Ajax("dropObject", "source", "", "destination", "f2", "dest_view", "2"));
            // rename, quotes kept; no name: caught
            Assert.Equal(V("OK"), Ajax("renameObject", "kateri", id + "1", "newName", "O'Brien"));
            Assert.Equal("O'Brien", Scalar("SELECT naziv FROM dokumenti WHERE id = @id || '1'", "id", id));
            Assert.Equal(V("TapakaErr"), Ajax("renameObject", "kateri", id + "1"));
            // view 1, unfiltered: the user's own document is shared; another user's is neither moved nor renamed
            Get("/test/SetSession.aspx?docFilter=0");
            Assert.Equal(V("OK"), Ajax("dropObject", "source", id + "1", "destination", "f0", "dest_view", "1"));
            Ajax("dropObject", "source", id + "3", "destination", "f0", "dest_view", "1");
            Ajax("renameObject", "kateri", id + "3", "newName", "X");
            Assert.Equal("f00", Scalar("SELECT tree || closed_user FROM dokumenti WHERE id = @id || '1'", "id", id));
            Assert.Equal("oldC", Scalar("SELECT tree || naziv FROM dokumenti WHERE id = @id || '3'", "id", id));
        }

        [Fact]
        public void MakePrivatePublic()
        {
            Exec("INSERT INTO podatki (id, private, kdo, koren) VALUES (@id || '1', 1, @u, @id)", IU);
            Exec("INSERT INTO podatki (id, private, kdo, koren) VALUES (@id || '2', 0, @u, @id)", IU);
            Exec("INSERT INTO podatki (id, private, kdo, koren) VALUES (@id || '3', 0, @u, 'x' || @id)", IU);
            Exec("INSERT INTO podatki (id, private, kdo, koren) VALUES (@id || '4', 1, 'o' || @id, @id)", "id", id);
            Exec("INSERT INTO preistecitudi VALUES (@id, @u)", IU);
            SignIn("");
            // private becomes public; public becomes private when its storage is the user's; else (or unknown) ERROR
            Assert.Equal(V("Public"), Ajax("makePrivatePublic", "kateri", id + "1"));
            Assert.Equal(V("Private"), Ajax("makePrivatePublic", "kateri", id + "2"));
            Assert.Equal("0", Scalar("SELECT private FROM podatki WHERE id = @id || '1'", "id", id));
            Assert.Equal("1", Scalar("SELECT private FROM podatki WHERE id = @id || '2'", "id", id));
            Assert.Equal(V("ERROR"), Ajax("makePrivatePublic", "kateri", id + "3"));
            Assert.Equal(V("ERROR"), Ajax("makePrivatePublic", "kateri", "x" + id));
            // another user's private item stays private
            Assert.Equal(V("ERROR"), Ajax("makePrivatePublic", "kateri", id + "4"));
            Assert.Equal("1", Scalar("SELECT private FROM podatki WHERE id = @id || '4'", "id", id));
        }

        [Fact]
        public void DeleteObjectWithMail()
        {
            Exec("INSERT INTO podatki (id, kdo, koren, pformid, aktiven) VALUES (@id || '1', @u, '', @id || 'f1', 1)", IU);
            Exec("INSERT INTO podatki (id, kdo, koren, pformid, aktiven) VALUES (@id || '2', @u, '', @id || 'f2', 1)", IU);
            Exec("INSERT INTO podatki (id, kdo, koren, pformid, aktiven) VALUES (@id || '3', 'o' || @id, @id || 'k', @id || 'f3', 1)", "id", id);
            Exec("INSERT INTO podatki (id, kdo, koren, pformid, aktiven) VALUES (@id || '4', @u, @id || 'L', @id || 'f4', 1)", IU);
            Exec("INSERT INTO preistecitudi VALUES (@id || 'L', @u)", IU);
            Exec("INSERT INTO dokumenti (id, naziv, tree, deleted) VALUES (@id, 'Kept.pdf', @id || '2', 0)", "id", id);
            Exec("INSERT INTO PKC (PK, LAST_NAME, EMAIL) VALUES (@id, @u, @u || '@cylelio.local')", IU);
            SignIn("");
            string[] before = Directory.Exists("/tmp/cylelio-mail") ? Directory.GetFiles("/tmp/cylelio-mail") : new string[0];
            // an empty folder (a name without a dot): deactivated, and its owner is mailed
            Assert.Equal(V("OK"), Ajax("deleteObject", "kateri", id + "1", "naziv", "Plan"));
            Assert.Equal("0", Scalar("SELECT aktiven FROM podatki WHERE id = @id || '1'", "id", id));
            Assert.Contains("Dear user, delete object: Folder" + id, Directory.GetFiles("/tmp/cylelio-mail").Except(before).Select(File.ReadAllText).Single(m => m.Contains(User)));
            // a folder with a document stays; a name with a dot is refused; no id: no folder
            Assert.Equal(V("Not posible to delete folder with document! Kept.pdf"), Ajax("deleteObject", "kateri", id + "2", "naziv", ""));
            Assert.Equal("1", Scalar("SELECT aktiven FROM podatki WHERE id = @id || '2'", "id", id));
            Assert.Equal(V("Not possible to delete non-empty folder! 1"), Ajax("deleteObject", "kateri", id + "2", "naziv", "a.pdf"));
            Assert.Equal(V("Not posible to delete folder! 2"), Ajax("deleteObject", "kateri", "", "naziv", ""));
            // a folder in a storage locked for the user stays; another user's stays, with and without a document limit
            Assert.Equal(V("Not posible to delete locked folder! 1"), Ajax("deleteObject", "kateri", id + "4", "naziv", ""));
            Assert.Equal(V("Not possible to delete non-empty folder! 1"), Ajax("deleteObject", "kateri", id + "3", "naziv", ""));
            Exec("INSERT INTO izvajalci VALUES ('1', @u, NULL)", "u", User);
            Assert.Equal(V("Not possible to delete non-empty folder! 1"), Ajax("deleteObject", "kateri", id + "3", "naziv", ""));
            Assert.Equal("11", Scalar("SELECT LIST(aktiven, '') FROM podatki WHERE id IN (@id || '3', @id || '4')", "id", id));
        }

        [Fact]
        public void DeleteFolderAndEmptyCan()
        {
            Exec("INSERT INTO podatki (id, kdo, koren, pformid) VALUES (@id || 'c', @u, @id || '1', @id || 'fc')", IU);
            Exec("INSERT INTO podatkitemp (id, pformid, kdo) VALUES (@id || '2', @id || 'f2', @u)", IU);
            Exec("INSERT INTO preistecitudi VALUES (@id || '3', 'x')", "id", id);
            Exec("INSERT INTO vsehperm VALUES ('share', @id || '2', @u)", IU);
            SignIn("");
            // a folder with folders under it stays, a locked one too; an empty one leaves the user's temporary folders and shares
            Assert.Equal(V("Not possible to delete non-empty folder! 3"), Ajax("deleteFolder", "kateri", id + "1", "user", "", "formid", ""));
            Assert.Equal(V("Not posible to delete locked folder! 1"), Ajax("deleteFolder", "kateri", id + "3", "user", "", "formid", id + "f3"));
            Assert.Equal(V("1"), Ajax("deleteFolder", "kateri", id + "2", "user", "", "formid", id + "f2"));
            Assert.Equal("", Scalar("SELECT id FROM podatkitemp WHERE id = @id || '2'", "id", id));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM vsehperm WHERE shramba = @id || '2'", "id", id));
            // no folder: the user's folder of that form is deleted
            Assert.Equal(V("1"), Ajax("deleteFolder", "kateri", "", "user", "", "formid", id + "fc"));
            Assert.Equal("", Scalar("SELECT id FROM podatki WHERE id = @id || 'c'", "id", id));
            // the bin: the root folder stays, each call takes one item out until nothing is in it
            foreach (string k in new[] { "r", "t1", "t2" }) Exec("INSERT INTO podatkitemp (id, pformid, kdo) VALUES (@id || @k, @id || 'f' || @k, @u)", "id", id, "k", k, "u", User);
            Exec("INSERT INTO podatki (id, kdo, pformid) VALUES (@id || 't1', @u, @id || 'ft1')", IU);
            Assert.Equal(V(""), Ajax("emptyCan"));
            Assert.Equal(V(""), Ajax("emptyCan"));
            Assert.Equal(V("Nothing in can!"), Ajax("emptyCan"));
            Assert.Equal(id + "r", Scalar("SELECT LIST(id) FROM podatkitemp WHERE kdo = @u", "u", User));
            Assert.Equal("", Scalar("SELECT id FROM podatki WHERE id = @id || 't1'", "id", id));
        }

        [Fact]
        public void CopyObjectAndGetImages()
        {
            Exec("INSERT INTO ENOTA (ENOTA, SPOSOBNOST_IZDELKA, LAST_NAME) VALUES (@id, @id, 'other')", "id", id);
            foreach (string k in new[] { "1", "2" }) Exec("INSERT INTO documents (id, images, name, ext) VALUES (@id || @k, 'img' || @k || '.jpg', @id || '_' || @k, '.jpg')", "id", id, "k", k);
            Exec("INSERT INTO documents (id, images, name, ext) VALUES (@id || '3', 'link', @id || '_3', 'URL')", "id", id);
            Exec("INSERT INTO documents (id, images, name, ext) VALUES (@id || '4', 'other.jpg', @id || '4_1', '.jpg')", "id", id);
            SignIn("username=" + User);
            // the unit is copied under the next code and given to the user; an unknown target: the error
            string code = Regex.Match(Ajax("copyObject", "kam", "ENOTA", "kateri", id, "user", "", "formid", ""), "\"value\":\"(\\d+)\"").Groups[1].Value;
            Assert.Equal(User, Scalar("SELECT LAST_NAME FROM ENOTA WHERE ENOTA = @c AND SPOSOBNOST_IZDELKA = @id", "c", code, "id", id));
            Assert.Equal(V("ERR: copyTable"), Ajax("copyObject", "kam", "NOPE", "kateri", id, "user", "", "formid", ""));
            // the images of a document (not its links); none for an unknown one
            string images = Ajax("getImages", "kateri", id, "formid", "");
            Assert.StartsWith("{\"value\":{\"retImages\":[\"img1.jpg\",\"img2.jpg\",null,", images);
            Assert.Contains("\"retImageCount\":0", Ajax("getImages", "kateri", "x" + id, "formid", "qDValidation"));
            // no user in the session
            Assert.Contains("\"error\"", new TreeTests().Ajax("getImages", "kateri", id, "formid", ""));
        }
    }
}
