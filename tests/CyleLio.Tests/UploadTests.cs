using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using static Tests.DataTests;

namespace Tests
{
    // Uploads through uc/upload.ascx on its page ep_Upload1 (uc/ep_Upload1.aspx) and
    // the Deep Zoom view uc/DZ.ascx on uc/DZView.aspx, in the running site. Session values of the larger program
    // (doc_iddok, UserFolder, LoginExterno) are set through /test/SetSession.aspx; each test makes its own rows and files
    // and removes them.
    public class UploadTests
    {
        const string UploadPage = "/uc/ep_Upload1.aspx";
        const string F = "Upload1$RadUpload1$";
        static readonly string DzRoot = Path.Combine(Browser.RepoRoot, "002_CyleLio", "src", "CtrlPlikos", "uc");
        readonly string id = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

        static byte[] Image(int width, int height, ImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap)) { g.Clear(Color.SteelBlue); g.FillEllipse(Brushes.Gold, 0, 0, width, height); }
                // a corner of noise: the JPEGs made from the image take more than one buffer's write
                Random noise = new Random(width);
                for (int x = 0; x < Math.Min(width, 300); x++)
                    for (int y = 0; y < Math.Min(height, 300); y++) bitmap.SetPixel(x, y, Color.FromArgb(255, noise.Next(256), noise.Next(256), noise.Next(256)));
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        static byte[] Ends(object blob)
        {
            byte[] b = (byte[])blob;
            return new[] { b[0], b[1], b[b.Length - 2], b[b.Length - 1] };
        }

        static Size SizeOf(object blob)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream((byte[])blob))) return bitmap.Size;
        }

        Browser UploadBrowser(string mode)
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?doc_iddok=" + id + "&UserFolder=" + id);
            b.Get(UploadPage + "?iddok=" + id + "&kam=k&kam_id=7&mode=" + mode);
            return b;
        }

        [Fact]
        public void UploadPageOpens()
        {
            string html = new Browser().Get(UploadPage);
            Assert.Contains("name=\"" + F + "file0\"", html);
            Assert.Contains("enctype=\"multipart/form-data\"", html);
        }

        // Three images (one .tif) and a zip to unpack (an image and an .exe) for a document with room: rows with the user from
        // DTSIFRARNIKA, each image as JPEG with a thumbnail (350 px) and a preview (920 px); the .exe is skipped.
        [Fact]
        public void UploadImagesAndZip()
        {
            bool ownSifra = Table("SELECT DTSIFRA FROM DTSIFRARNIKA").Rows.Count == 0;
            try
            {
                if (ownSifra) Exec("INSERT INTO DTSIFRARNIKA (DTSIFRA) VALUES (@id)", "id", id);
                object user = Table("SELECT DTSIFRA FROM DTSIFRARNIKA").Rows[0][0];
                Exec("INSERT INTO PKC (PK, LAST_NAME, DIRSIZE) VALUES (@id, @id, 50)", "id", id);
                byte[] png = Image(1200, 800, ImageFormat.Png), jpg = Image(500, 700, ImageFormat.Jpeg), gif = Image(300, 200, ImageFormat.Gif), tif = Image(400, 300, ImageFormat.Tiff);
                MemoryStream zip = new MemoryStream();
                using (ZipOutputStream z = new ZipOutputStream(zip))
                {
                    z.PutNextEntry(new ZipEntry("in/" + id + ".gif"));
                    z.Write(gif, 0, gif.Length);
                    z.PutNextEntry(new ZipEntry(id + ".exe"));
                    z.Write(new byte[] { 77, 90 }, 0, 2);
                }
                Browser b = UploadBrowser("edit");
                string html = b.PostFiles(new[] { (F + "file0", "a.png", png), (F + "file1", id + ".jpg", jpg), (F + "file2", "pack.zip", zip.ToArray()), (F + "file3", id + ".tif", tif) },
                    F + "naziv0", id + " red", F + "up_desc0", "first", F + "up_desc1", "second", F + "unzip2", "1", F + "up_desc2", "zipped",
                    F + "up_desc3", "third", "Upload1$TextBox8", "k", "Upload1$TextBox9", "7", "Upload1$Button2", "Upload");
                Assert.Contains("refreshList();</script>", html);

                DataTable rows = Table("SELECT * FROM import_file WHERE IDDOK = @id ORDER BY UP_DESC", "id", id);
                Assert.Equal(new[] { "first", "second", "third", "zipped" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["UP_DESC"]));
                Assert.Equal(new object[] { id + " red", id + ".jpg", id + ".tif", "in/" + id + ".gif" }, rows.Rows.Cast<DataRow>().Select(r => r["UP_FILENAME"]));
                Assert.Equal(new object[] { png.Length, jpg.Length, tif.Length, gif.Length }, rows.Rows.Cast<DataRow>().Select(r => r["UP_LENGTH"]));
                Size[] sizes = { new Size(1200, 800), new Size(500, 700), new Size(400, 300), new Size(300, 200) };
                Size[] thumbs = { new Size(350, 233), new Size(250, 350), new Size(350, 262), new Size(350, 233) };
                for (int i = 0; i < 4; i++)
                {
                    DataRow r = rows.Rows[i];
                    Assert.Equal(new object[] { "I", "1", "jpg", 7, user, id }, new[] { r["IS_TYPE"], r["UP_PREVIEW"], r["UP_I_TYPE"], r["IDKAM"], r["UP_USER"], r["IDDOK_ID"] });
                    // each stored JPEG is just the bytes written: it begins with FFD8 and ends with FFD9
                    foreach (string blob in new[] { "UP_FILE", "UP_FILE_I", "UP_FILE_P" })
                        if (r[blob] != DBNull.Value) Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, Ends(r[blob]));
                    Assert.Equal(sizes[i], SizeOf(r["UP_FILE"]));
                    Assert.Equal(thumbs[i], SizeOf(r["UP_FILE_I"]));
                    Assert.Equal(thumbs[i], new Size((int)r["UP_I_WIDTH"], (int)r["UP_I_HEIGHT"]));
                }
                // a preview only for an image over 920 x 690, its longer side 920
                Assert.Equal(new Size(920, 613), SizeOf(rows.Rows[0]["UP_FILE_P"]));
                Assert.Equal(new Size(657, 920), SizeOf(rows.Rows[1]["UP_FILE_P"]));
                Assert.Equal(DBNull.Value, rows.Rows[3]["UP_FILE_P"]);
                Assert.Equal(0, Table("SELECT * FROM import_file WHERE UP_FILENAME = @n", "n", id + ".exe").Rows.Count);
            }
            finally
            {
                Exec("DELETE FROM import_file WHERE IDDOK = @id", "id", id);
                Exec("DELETE FROM PKC WHERE PK = @id", "id", id);
                if (ownSifra) Exec("DELETE FROM DTSIFRARNIKA WHERE DTSIFRA = @id", "id", id);
            }
        }

        // A new document (mode=new): a file that is no image is kept as it is, under document 0, and the page closes,
        // and so is a metafile (.wmf: an image that isn't converted); a post with no file stores nothing.
        [Fact]
        public void NewDocumentFileAndEmptyPost()
        {
            try
            {
                Browser b = UploadBrowser("new");
                string html = b.PostFiles(new[] { (F + "file0", id + ".txt", new byte[] { 104, 105 }), (F + "file1", id + ".wmf", new byte[] { 1, 0, 9 }) }, "Upload1$Button2", "Upload");
                Assert.Contains("closeUpload();</script>", html);
                DataRow r = Table("SELECT * FROM import_file WHERE UP_FILENAME = @n", "n", id + ".txt").Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "0", ".txt", 2, DBNull.Value, DBNull.Value }, new[] { r["IDDOK"], r["UP_EXT"], r["UP_LENGTH"], r["IS_TYPE"], r["UP_FILE_I"] });
                Assert.Equal(new byte[] { 104, 105 }, (byte[])r["UP_FILE"]);
                r = Table("SELECT * FROM import_file WHERE UP_FILENAME = @n", "n", id + ".wmf").Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "I", new byte[] { 1, 0, 9 } }, new[] { r["IS_TYPE"], r["UP_FILE"] });

                html = b.PostFiles(new[] { (F + "file0", "", new byte[0]) }, "Upload1$Button2", "Upload");
                Assert.DoesNotContain("closeUpload();</script>", html);
                Assert.Equal(2, Table("SELECT * FROM import_file WHERE UP_FILENAME STARTING WITH @n", "n", id).Rows.Count);
            }
            finally
            {
                Exec("DELETE FROM import_file WHERE UP_FILENAME STARTING WITH @n", "n", id);
            }
        }

        // A document over its storage (getStorage: DIRSIZE 500 capped by MyDirSize 100 MB) gets the message instead of the upload.
        [Fact]
        public void LargeDocumentHidesUpload()
        {
            try
            {
                Exec("INSERT INTO PKC (PK, LAST_NAME, DIRSIZE) VALUES (@id, @id, 500)", "id", id);
                Exec("INSERT INTO import_file (UP_USER, UP_LENGTH) VALUES (@id, 110100480)", "id", id);
                string html = UploadBrowser("edit").Html;
                Assert.Contains(">Text label 1100.</span>", html);
                Assert.DoesNotContain(F + "file0", html);
            }
            finally
            {
                Exec("DELETE FROM import_file WHERE UP_USER = @id", "id", id);
                Exec("DELETE FROM PKC WHERE PK = @id", "id", id);
            }
        }

        Browser DzBrowser(string login)
        {
            Browser b = new Browser();
            b.Get("/test/SetSession.aspx?LoginExterno=" + login);
            b.Get("/uc/DZView.aspx?dz=7&dzv=q" + id);
            return b;
        }

        static string Source(string html)
        {
            return System.Text.RegularExpressions.Regex.Match(html, "<param name=\"source\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        // ?dz=&dzv= fill the boxes; ButtonDZ writes the stored image named in the box (here not the link's) under
        // CtrlPlikos/uc/<name>/, makes its tiles and collection and points the viewer there; a second click only points the viewer.
        [Fact]
        public void DeepZoomOfStoredImage()
        {
            string dir = Path.Combine(DzRoot, id);
            try
            {
                Exec("INSERT INTO Usuario (UserID, TipNoTip, Nombre, Apellido) VALUES (@id, 'T1', 'Ana', 'Lopez')", "id", id);
                Exec("INSERT INTO Directorio (Name, Data) VALUES (@id, @d)", "id", id, "d", Image(1000, 600, ImageFormat.Jpeg));
                Browser b = DzBrowser(id);
                Assert.Contains("value=\"7\" name=\"DZ1$TextBoxDZ\"", b.Html);
                Assert.Contains("value=\"q" + id + "\" name=\"DZ1$TextBoxDZV\"", b.Html);
                Assert.Equal("", Source(b.Html));
                // the page's script calls setVisible through the AJAX handler
                Assert.Contains("ajaxMethodCall(\"/ajaxpro/CyleLio.uc.DZ,CyleLio.ashx\", \"setVisible\", {}", b.Html);
                Assert.Equal("{\"value\":\"ok\"}", b.Ajax("CyleLio.uc.DZ", "setVisible", "{}"));

                Assert.Equal("/CtrlPlikos/uc/" + id + "/Xaml.xaml", Source(b.PostBack("DZ1$TextBoxDZV", id, "DZ1$ButtonDZ", "Deep Zoom")));
                Assert.Equal(new Size(1000, 600), SizeOf(File.ReadAllBytes(Path.Combine(dir, id + ".jpg"))));
                Assert.Contains("GeneratedImages/collection.xml", new Browser().Get("/CtrlPlikos/uc/" + id + "/Xaml.xaml"));
                Assert.Contains("Source=\"" + id + ".xml\"", File.ReadAllText(Path.Combine(dir, "GeneratedImages", "collection.xml")));
                Assert.Contains("<Size Width=\"1000\" Height=\"600\" />", File.ReadAllText(Path.Combine(dir, "GeneratedImages", id + ".xml")));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "GeneratedImages", id + "_files"), "*.jpg", SearchOption.AllDirectories));

                File.Delete(Path.Combine(dir, id + ".jpg"));
                Assert.Equal("/CtrlPlikos/uc/" + id + "/Xaml.xaml", Source(b.PostBack("DZ1$TextBoxDZV", id, "DZ1$ButtonDZ", "Deep Zoom")));
                Assert.False(File.Exists(Path.Combine(dir, id + ".jpg")));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Exec("DELETE FROM Directorio WHERE Name = @id", "id", id);
                Exec("DELETE FROM Usuario WHERE UserID = @id", "id", id);
            }
        }

        // A name that leaves the folder is refused; a name not stored in Directorio, or stored with no image, leaves no folder and no viewer;
        // a user not in Usuario is sent to the login page.
        [Fact]
        public void DeepZoomRefusals()
        {
            try
            {
                Exec("INSERT INTO Usuario (UserID, TipNoTip) VALUES (@id, 'T1')", "id", id);
                Exec("INSERT INTO Directorio (Name, Data) VALUES (@n, @d)", "n", "n" + id, "d", new byte[] { 104, 105 });
                Browser b = DzBrowser(id);
                Assert.Equal("", Source(b.PostBack("DZ1$TextBoxDZV", "../" + id, "DZ1$ButtonDZ", "Deep Zoom")));
                Assert.False(Directory.Exists(Path.Combine(DzRoot, "..", id)));
                foreach (string name in new[] { id, "n" + id })
                {
                    for (int i = 0; i < 2; i++)
                        Assert.Equal("", Source(b.PostBack("DZ1$TextBoxDZV", name, "DZ1$ButtonDZ", "Deep Zoom")));
                    Assert.False(Directory.Exists(Path.Combine(DzRoot, name)));
                }

                Assert.Equal(Browser.Site + "/Login.aspx", DzBrowser("x" + id).Url);
            }
            finally
            {
                Exec("DELETE FROM Usuario WHERE UserID = @id", "id", id);
                Exec("DELETE FROM Directorio WHERE Name = @n", "n", "n" + id);
                if (Directory.Exists(Path.Combine(DzRoot, "n" + id))) Directory.Delete(Path.Combine(DzRoot, "n" + id), true);
            }
        }
    }
}
