/*
 * Drives the running site over HTTP to check the start pages, the licence and setup pages, the
 * tutorial page and the session keep-alive. Browser keeps a session across requests and posts
 * forms back; Location and Send use their own HttpClient with redirects off, so a test can read
 * where a page sends the visitor. Signed-in tests insert rows with AddUser, sign in through the
 * Login control with SignIn and delete the rows with Remove in finally blocks. Session values the
 * site would normally set are placed through /test/SetSession.aspx before the page under test is
 * requested. Tests touching web.config compare or restore its contents.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    // The setup test writes web.config, which restarts the site: these tests run on their own, after the others.
    [CollectionDefinition("StartPages", DisableParallelization = true)]
    public class StartPagesCollection { }

    // The start pages (_Default.aspx, Default.aspx), ep_License.aspx, setup.aspx, ep_Tutorial.aspx and EpxVar's session
    // keep-alive, run in the site. Users sign in through Default.aspx's Login control (CustomMembershipProvider reads table
    // "User"); the licence check always refuses here, so a signed-in user found in Users sees the licence panel.
    [Collection("StartPages")]
    public class StartPagesTests
    {
        /// <summary>
        /// The site's web.config, read to prove a refused action left it unchanged and rewritten to
        /// undo a saved setup.
        /// </summary>
        static readonly string WebConfig = Path.Combine(Browser.RepoRoot, "002_CyleLio", "src", "web.config");

        static string NewName()
        {
            // "sp" plus 8 hex characters of a GUID: a 10-character value unique per call, used for
            // names, passwords and Users ids alike.
            return "sp" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // A "User" row (the provider's) and, when inUsers, a Users row (root.Default's lookup); removed by Remove.
        static void AddUser(string name, string password, bool inUsers, string usersId)
        {
            // The password goes into PW1 as given; SignIn later posts the same string.
            DataTests.Exec("INSERT INTO \"User\" (NAME1, PW1, EMAIL1) VALUES (@n, @p, 'sp@x.local')", "n", name, "p", password);
            // With inUsers false no Users row is written, which SignedInUserMissingFromUsers
            // relies on.
            if (inUsers) DataTests.Exec("INSERT INTO Users (userid, UserName, pref1, pref2, pref3) VALUES (@id, @n, 'a', 'b', 'c')", "id", usersId, "n", name);
        }

        static void Remove(string name, string password, string usersId)
        {
            // Matching on password as well as name means only this test's row goes; for the shared
            // name "guest" another guest row with a different password stays.
            DataTests.Exec("DELETE FROM \"User\" WHERE NAME1 = @n AND PW1 = @p", "n", name, "p", password);
            DataTests.Exec("DELETE FROM Users WHERE userid = @id", "id", usersId);
        }

        static Browser SignIn(string name, string password)
        {
            Browser b = new Browser();
            b.Get("/Default.aspx");
            // Field names are the controls' $-separated unique names; including the button's name
            // and value makes ASP.NET raise its click.
            b.PostBack("DocLogi$Login1$UserName", name, "DocLogi$Login1$Password", password, "DocLogi$Login1$LoginButton", "Login");
            return b;
        }

        static HttpResponseMessage Send(HttpRequestMessage request)
        {
            // With redirects off the caller gets the redirect response itself and its Location
            // header; a new client is created and disposed for each call.
            using (HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                return client.SendAsync(request).Result;
        }

        static string Location(string path, string agent)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Browser.Site + path);
            // Added without validation so the string is sent exactly as written; a null agent adds
            // no User-Agent header here.
            if (agent != null) request.Headers.TryAddWithoutValidation("User-Agent", agent);
            // Precondition: the response is a redirect, since Location is otherwise null.
            return Send(request).Headers.Location.ToString();
        }

        [Fact]
        public void StartPage_RoutesDownloadMobileAndOtherVisits()
        {
            const string desktop = "Mozilla/5.0 (X11; Linux x86_64) Firefox/115.0";
            // An id with a non-empty filesearch sends a desktop visitor to Download.aspx with that
            // id; filesearch is not carried over, as the URL ends at "?id=7".
            Assert.EndsWith("/Download.aspx?id=7", Location("/_Default.aspx?id=7&filesearch=report", desktop));
            // A mobile user agent goes to MobilePage.aspx whatever the query.
            Assert.EndsWith("/MobilePage.aspx", Location("/_Default.aspx", "Mozilla/5.0 (Linux; Android 10) Mobile Safari/537.36"));
            Assert.EndsWith("/Infoshare.aspx", Location("/_Default.aspx", desktop));
            // an id with an empty filesearch is an ordinary visit
            Assert.EndsWith("/Infoshare.aspx", Location("/_Default.aspx?id=7&filesearch=", desktop));
            // An id without filesearch is treated like no id at all.
            Assert.EndsWith("/Infoshare.aspx", Location("/_Default.aspx?id=7", desktop));
        }

        [Fact]
        public void SignIn_ShowsLicencePanel_AndLogoutReturnsToStart()
        {
            // The Users row's userid is a separate random value; it need not equal the name.
            string name = NewName(), id = NewName();
            try
            {
                AddUser(name, "pw1", true, id);
                Browser b = SignIn(name, "pw1");
                Assert.Contains("<span id=\"Default_UserName\">" + name + "</span>", b.Html);
                // The licence panel frlic is shown (ashow), since the licence check refuses and
                // the user is in Users.
                Assert.Contains("id=\"frlic\" class=\"ashow\"", b.Html);
                Assert.DoesNotContain("DocLogi$Login1$LoginButton", b.Html);

                // A plain postback re-renders the signed-in page, where the Logout link is then
                // looked for.
                b.PostBack();
                // The postback target in the link is HTML-encoded in the markup (&#39; for the
                // quote), so the assertion matches the encoded text.
                Assert.Contains("__doPostBack(&#39;Default_Login$ctl00&#39;,&#39;&#39;)\">Logout</a>", b.Html);
                // Posting __EVENTTARGET does what __doPostBack does when the Logout link is
                // clicked.
                b.PostBack("__EVENTTARGET", "Default_Login$ctl00");
                Assert.EndsWith("/Default.aspx", b.Url);
                Assert.Contains("DocLogi$Login1$LoginButton", b.Html);
                Assert.DoesNotContain("Default_UserName\">" + name, b.Html);
            }
            finally { Remove(name, "pw1", id); }
        }

        [Fact]
        public void SignedInUser_SwitchesPublicPrivatePanels_AndImageButtonsSetTheirCaptions()
        {
            string name = NewName(), id = NewName();
            try
            {
                AddUser(name, "pw2", true, id);
                Browser b = SignIn(name, "pw2");
                // An image button click is posted as its name's .x and .y coordinates;
                // ImageButton1 fills DocCon's user name box with "2359" and leaves the public
                // panel out.
                b.PostBack("ImageButton1.x", "1", "ImageButton1.y", "1");
                Assert.Contains("value=\"2359\" name=\"DocCon$UserName\"", b.Html);
                Assert.DoesNotContain("DocConPublic$UserName", b.Html);

                // Public swaps to the DocConPublic panel, prefilled with "pub", and highlights its
                // own button.
                b.PostBack("Default_Public", "Public");
                Assert.Contains("value=\"pub\" name=\"DocConPublic$UserName\"", b.Html);
                Assert.Contains("id=\"Default_Public\" style=\"background-color:YellowGreen;\"", b.Html);
                Assert.DoesNotContain("DocCon$UserName", b.Html);

                // Private swaps back and takes the highlight.
                b.PostBack("Default_Private", "Private");
                Assert.Contains("id=\"Default_Private\" style=\"background-color:YellowGreen;\"", b.Html);
                Assert.DoesNotContain("DocConPublic$UserName", b.Html);

                // ImageButton2 fills DocCon's password box with "0000".
                b.PostBack("ImageButton2.x", "1", "ImageButton2.y", "1");
                Assert.Contains("value=\"0000\" name=\"DocCon$Password\"", b.Html);
            }
            finally { Remove(name, "pw2", id); }
        }

        [Fact]
        public void SignedInUserMissingFromUsers_GetsNoLicenceCheckNorAccountLinks()
        {
            string name = NewName();
            try
            {
                // With no Users row the user is still signed in, but the licence panel stays
                // hidden and the Account and Invitations links are absent.
                AddUser(name, "pw3", false, "");
                Browser b = SignIn(name, "pw3");
                Assert.Contains("<span id=\"Default_UserName\">" + name + "</span>", b.Html);
                Assert.Contains("id=\"frlic\" class=\"ahide\"", b.Html);
                Assert.DoesNotContain("id=\"Default_Account\"", b.Html);
                Assert.DoesNotContain("id=\"Default_Invitations\"", b.Html);
            }
            finally { Remove(name, "pw3", ""); }
        }

        [Fact]
        public void Guest_GetsSetupArea_AndRenewButtonOpensRenewalPanel()
        {
            // The guest's password is random, so Remove deletes only this test's guest row.
            string password = NewName(), id = NewName(), admin = NewName();
            try
            {
                AddUser("guest", password, true, id);
                // An Admins row is added under a random name and deleted in the finally block.
                DataTests.Exec("INSERT INTO Admins (UserName) VALUES (@n)", "n", admin);
                Browser b = SignIn("guest", password);
                Assert.Contains("id=\"frlic\" class=\"ashow\"", b.Html);
                // After a postback the guest gets the setup area and the Public button, without
                // Private and without the renewal panel.
                b.PostBack();
                Assert.Contains("<div id=\"setupcontainer\">", b.Html);
                Assert.Contains("id=\"Default_Public\"", b.Html);
                Assert.DoesNotContain("id=\"Default_Private\"", b.Html);
                Assert.DoesNotContain("id=\"rlic\"", b.Html);

                b.PostBack("Default_License", "Renew license");
                // Renew adds rlic, whose iframe loads ep_License.aspx?w=new and starts hidden.
                Assert.Contains("<div id=\"rlic\"><iframe id=\"rfrlic\" src=\"ep_License.aspx?w=new\" class=\"ahide\">", b.Html);
            }
            finally
            {
                Remove("guest", password, id);
                DataTests.Exec("DELETE FROM Admins WHERE UserName = @n", "n", admin);
            }
        }

        [Fact]
        public void Anonymous_SeesBrandingFromAppSettings_AndImageButtonsSetLoginCaptions()
        {
            Browser b = new Browser();
            b.Get("/Default.aspx");
            Assert.Contains("<img id=\"Default_Logo\"", b.Html);             // EPX_LOGO_DEFAULT=y: the logo, not title_1
            Assert.DoesNotContain("id=\"title_1\"", b.Html);
            Assert.Contains("<span id=\"title_3\" style=\"color:#993333;\">", b.Html); // EPX_COLOR
            Assert.Contains("<div id=\"promo\">", b.Html);                   // EPX_PROMO=y
            Assert.Contains("id=\"frlic\" class=\"ahide\"", b.Html);

            // On the anonymous page ImageButton2 switches the login control's captions to Logout
            // and logout.
            b.PostBack("ImageButton2.x", "1", "ImageButton2.y", "1");
            Assert.Contains("name=\"DocLogi$Login1$LoginButton\" value=\"Logout\"", b.Html);
            Assert.Contains("id=\"DocLogi_Login1_btnlogin\" type=\"button\" value=\"logout\"", b.Html);
            // The page is loaded again so ImageButton1 is posted from a fresh form.
            b.Get("/Default.aspx");
            b.PostBack("ImageButton1.x", "1", "ImageButton1.y", "1");
            Assert.Contains("name=\"DocLogi$Login1$LoginButton\" value=\"Login\"", b.Html);
            Assert.Contains("id=\"DocLogi_Login1_btnlogin\" type=\"button\" value=\"login\"", b.Html);
            Assert.Contains("name=\"DocLogi$Login1$CancelButton\" value=\"Cancel\"", b.Html);
        }

        [Fact]
        public void View_IsKeptAcrossPostbacks()
        {
            Browser b = new Browser();
            b.Get("/Default.aspx");
            b.PostBack("ImageButton2.x", "1", "ImageButton2.y", "1"); // view 2 from the next postback on
            Assert.Contains("DocLogi$Login1$LoginButton", b.Html);
            // The click's own response still has the login button; from this next postback on the
            // page shows view 2, without it.
            b.PostBack();
            Assert.DoesNotContain("DocLogi$Login1$LoginButton", b.Html);

            Browser s = new Browser();
            s.Get("/test/SetSession.aspx?EPX_SETUP=1");                // view 3 from the first visit on
            s.Get("/Default.aspx");
            // The session value alone sets view 3 before any postback, and it holds after one.
            Assert.DoesNotContain("DocLogi$Login1$LoginButton", s.Html);
            s.PostBack();
            Assert.DoesNotContain("DocLogi$Login1$LoginButton", s.Html);
        }

        [Fact]
        public void GetDate_PageMethodAnswersTheServerTime()
        {
            // GetDate is called as a page method: a JSON POST to the page path plus the method
            // name.
            HttpResponseMessage r = Send(new HttpRequestMessage(HttpMethod.Post, Browser.Site + "/Default.aspx/GetDate") { Content = new StringContent("{}", Encoding.UTF8, "application/json") });
            string json = r.Content.ReadAsStringAsync().Result;
            // The result comes back wrapped as {"d": ...}; only the current year has to appear, so
            // the date format does not matter.
            Assert.Matches("^\\{\"d\":\"[^\"]*" + DateTime.Now.Year + "[^\"]*\"\\}$", json);
        }

        [Fact]
        public void License_SendRefusesNewCode_AndRenewAsksToContact()
        {
            // Captured first, so the refused code can be shown to have written nothing.
            string before = File.ReadAllText(WebConfig);
            Browser b = new Browser();
            // A User session value is needed for the licence form to show, as
            // License_HiddenWithoutUser checks.
            b.Get("/test/SetSession.aspx?User=someone");
            b.Get("/ep_License.aspx?w=ex");
            Assert.Contains("Your license has expired.", b.Html);
            Assert.Contains("UNREGISTERED</textarea>", b.Html);           // the Company code stored in web.config
            b.PostBack("reg_code", "AAAA-BBBB-CCCC", "Button1", "Send license");
            Assert.Contains("<span id=\"Label2\">Invalid license key.</span>", b.Html);
            Assert.Equal(before, File.ReadAllText(WebConfig));
            // Renew only sends back a script alert.
            b.PostBack("Button2", "Renew");
            Assert.Contains("alert('Please contact us to renew your license.');", b.Html);
        }

        [Fact]
        public void License_HiddenWithoutUser_AndShowsTheRenewMessage()
        {
            Browser b = new Browser();
            // Without User in the session the reg_code box is absent.
            b.Get("/ep_License.aspx?w=new");
            Assert.DoesNotContain("reg_code", b.Html);
            b.Get("/test/SetSession.aspx?User=someone");
            b.Get("/ep_License.aspx?w=new");
            Assert.Contains("To renew your subscription", b.Html);
            // Without w, Label1 renders empty.
            b.Get("/ep_License.aspx");
            Assert.Contains("<span id=\"Label1\"></span>", b.Html);
        }

        [Fact]
        public void Setup_ShowsSettings_RefusesLocalNetworkUrl_AndUploadsThemeFile()
        {
            Browser b = new Browser();
            b.Get("/setup.aspx");
            // Without the access value in the session the setup page shows no settings.
            Assert.DoesNotContain("siteURL", b.Html);
            b.Get("/test/SetSession.aspx?AjaxControlToolkitDemoStyle=SETUP_ACCESS_VALUE");
            b.Get("/setup.aspx");
            string before = File.ReadAllText(WebConfig);
            // Group 1 is the value of the setting in web.config; if it is missing the value is "".
            string portale = System.Text.RegularExpressions.Regex.Match(before, "Zenrato.CyleLio.Portale\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("value=\"" + portale + "\" name=\"siteURL\"", b.Html);
            // each box shows its own setting
            Assert.Contains("value=\"100\" name=\"default_storage\"", b.Html);
            Assert.Contains("value=\"/\" name=\"applicationPath\"", b.Html);

            // A private-network address is refused with a message, and web.config stays as it was.
            b.PostBack("siteURL", "http://192.168.0.20/portal", "Button1", "");
            Assert.Contains("reference a indirizzi di rete locale", b.Html);
            Assert.Equal(before, File.ReadAllText(WebConfig));

            // A random name in the default theme folder, deleted in finally whether or not the
            // upload worked.
            string theme = Path.Combine(Browser.RepoRoot, "002_CyleLio", "src", "css", "themes", "default", NewName() + ".css");
            try
            {
                // PostFile sends the content under the upload control along with the Upload
                // button, and the file is written exactly as sent.
                b.PostFile("FileUploadControl", Path.GetFileName(theme), ".box { color: red; }", "UploadButton", "Upload");
                Assert.Contains("Upload status: base file format", b.Html);
                Assert.Equal(".box { color: red; }", File.ReadAllText(theme));
            }
            finally { File.Delete(theme); }
        }

        [Fact]
        public void Setup_SavesApplicationSettingsIntoWebConfig()
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?AjaxControlToolkitDemoStyle=SETUP_ACCESS_VALUE");
            b.Get("/setup.aspx");
            // Bytes rather than text, so the restore puts back the exact file.
            byte[] before = File.ReadAllBytes(WebConfig);
            string saved;
            try
            {
                b.PostBack("siteURL", "http://127.0.0.1:8090/portal", "default_storage", "250", "applicationPath", "/srv/cylelio", "Button1", "");
                saved = File.ReadAllText(WebConfig);
            }
            finally { File.WriteAllBytes(WebConfig, before); }
            Assert.Contains("alert('Setup saved.');", b.Html);
            Assert.Contains("<setting name=\"Zenrato.CyleLio.Portale\" value=\"http://127.0.0.1:8090/portal\" />", saved);
            Assert.Contains("<setting name=\"Zenrato.CyleLio.Setup.default_storage\" value=\"250\" />", saved);
            Assert.Contains("<setting name=\"Zenrato.CyleLio.Setup.applicationPath\" value=\"/srv/cylelio\" />", saved);
            // Writing web.config restarts the site; polls up to 120 times, one second apart, until
            // Default.aspx serves the login control again, so later tests find it running.
            for (int i = 0; i < 120 && !new Browser().Get("/Default.aspx").Contains("DocLogi"); i++) Thread.Sleep(1000); // the site restarts
        }

        [Fact]
        public void Tutorial_ShowsItsMenu_AndAnItemClickRuns()
        {
            Browser b = new Browser();
            b.Get("/ep_Tutorial.aspx");
            Assert.Contains(">Tutorial 1</a>", b.Html);
            Assert.Contains(">Tutorial 3</a>", b.Html);
            // the items' values and the frame's attributes are hidden strings (ep_Tutorial.HiddenStrings.aspx.cs): the click sets nothing here
            b.PostBack("__EVENTTARGET", "RadPanelBar1", "__EVENTARGUMENT", "1");
            // The frame renders with no attributes after the click.
            Assert.Contains("<iframe id=\"tutframe\"></iframe>", b.Html);
        }

        [Fact]
        public void RefrSession_KeepsEverySessionValue()
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?User=someone&AjaxControlToolkitDemoStyle=SETUP_ACCESS_VALUE");
            b.Get("/Default.aspx");
            Assert.Contains("EpxVar.refrSession(", b.Html);
            // Calls refrSession through Browser.Ajax; it answers with an empty value.
            Assert.Equal("{\"value\":\"\"}", b.Ajax("EpxVar", "refrSession", "{}"));
            b.Get("/ep_License.aspx");
            // Both session values still work after the call: User opens the licence form here and
            // the access value opens setup next.
            Assert.Contains("reg_code", b.Html);
            b.Get("/setup.aspx");
            Assert.Contains("siteURL", b.Html);
        }

        [Fact]
        public void IsUrlAvailable_AnswersForAUrlThatAnswersAndOneThatDoesNot()
        {
            // EpxVar is created in the test process, not through the site.
            EpxVar v = new EpxVar();
            Assert.True(v.IsUrlAvailable(Browser.Site + "/Default.aspx"));
            Assert.False(v.IsUrlAvailable("127.0.0.1:1/"));               // no http:// given; nothing listens there
        }
    }
}
