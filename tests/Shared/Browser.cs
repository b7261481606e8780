using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

// One site serves every test, and some tests restart its application (web.config, files in the web root): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Talks to the running site (scripts/start.sh) as a browser does: keeps cookies, posts forms back.
    public class Browser
    {
        public static readonly string Site = (Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "CyleLio.slnx"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        readonly HttpClient client;
        public string Url { get; private set; }
        public string Html { get; private set; }

        public Browser()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(5) };
        }

        public string Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Site + path));
        }

        // Posts the page's form back with its hidden fields, the given fields overriding.
        public string PostBack(params string[] nameValues)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(Fields(nameValues)) });
        }

        // As PostBack, sent as multipart/form-data with one file (fileName, text) in the file field fileField.
        public string PostFile(string fileField, string fileName, string text, params string[] nameValues)
        {
            var form = new MultipartFormDataContent();
            foreach (var f in Fields(nameValues)) form.Add(new StringContent(f.Value), "\"" + f.Key + "\"");
            form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(text)), "\"" + fileField + "\"", "\"" + fileName + "\"");
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = form });
        }

        // As PostFile, with several files: (file field, file name, bytes).
        public string PostFiles((string field, string name, byte[] data)[] files, params string[] nameValues)
        {
            var form = new MultipartFormDataContent();
            foreach (var f in Fields(nameValues)) form.Add(new StringContent(f.Value), "\"" + f.Key + "\"");
            foreach (var f in files) form.Add(new ByteArrayContent(f.data), "\"" + f.field + "\"", "\"" + f.name + "\"");
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = form });
        }

        Dictionary<string, string> Fields(string[] nameValues)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string name = Attr(m.Value, "name");
                if (name != null) fields[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            for (int i = 0; i < nameValues.Length; i += 2) fields[nameValues[i]] = nameValues[i + 1];
            return fields;
        }

        // Calls an [AjaxMethod] of type (full name) through the AjaxPro handler as the page's script does; returns the JSON answer.
        public string Ajax(string type, string method, string json)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Site + "/ajaxpro/" + type + ",CyleLio.ashx") { Content = new StringContent(json, System.Text.Encoding.UTF8, "text/plain") };
            request.Headers.Add("X-Ajax-Method", method);
            return client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        string Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = client.SendAsync(request).Result;
            Url = response.RequestMessage.RequestUri.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            if ((int)response.StatusCode >= 500) throw new Exception("Server error at " + Url + ":\n" + Html);
            return Html;
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
