/*
 * Generates a folder of test images, clicks the web form's Create button through a Browser
 * session, and then checks what was written to disk. Setting reads the input and output folder
 * paths from the site's web.config, so the test and the page use the same folders. MakeImage
 * writes single-color bitmaps in a chosen format. The test deletes both folders first, so files
 * left by an earlier run can't satisfy the assertions. It expects one descriptor with tiles for
 * each .jpg, including subfolders and dotted names, none for the .png, and a single collection
 * that lists them all.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class WebForm1Tests
    {
        /// <summary>
        /// The Deep Zoom namespace: element lookups in the descriptor and the collection must be
        /// qualified with it, or Descendants and Element find nothing.
        /// </summary>
        static readonly XNamespace Ns = "http://schemas.microsoft.com/deepzoom/2008";

        static string Setting(string key)
        {
            XDocument config = XDocument.Load(Path.Combine(Browser.RepoRoot, "001_DeepZoomViewWeb/src/web.config"));
            // First throws if no add element carries the key, so a renamed setting fails here
            // rather than later in the test.
            return config.Descendants("add").First(a => (string)a.Attribute("key") == key).Attribute("value").Value;
        }

        static void MakeImage(string path, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            // Bitmap.Save does not create folders, so the parent folder (for example input/sub) is
            // made first; CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                bitmap.Save(path, format);
            }
        }

        [Fact]
        public void Button1_MakesDeepZoomImagesOfEveryJpgAndOneCollection()
        {
            string input = Setting("InputImagesFolder"), output = Setting("OutputImagesFolder");
            // Deleting recursively resets both folders; Directory.Delete throws on a missing
            // folder, so each one is checked first.
            foreach (string dir in new[] { input, output }) if (Directory.Exists(dir)) Directory.Delete(dir, true);
            MakeImage(Path.Combine(input, "wide.jpg"), 600, 400, System.Drawing.Imaging.ImageFormat.Jpeg);
            MakeImage(Path.Combine(input, "sub", "tall.jpg"), 300, 700, System.Drawing.Imaging.ImageFormat.Jpeg);
            MakeImage(Path.Combine(input, "other.png"), 50, 50, System.Drawing.Imaging.ImageFormat.Png);
            // the same name in a subfolder, and a name with a dot of its own
            MakeImage(Path.Combine(input, "sub", "wide.jpg"), 200, 100, System.Drawing.Imaging.ImageFormat.Jpeg);
            MakeImage(Path.Combine(input, "my.photo.jpg"), 100, 100, System.Drawing.Imaging.ImageFormat.Jpeg);

            var browser = new Browser();
            browser.Get("/DeepZoomView/WebForm1.aspx");
            browser.PostBack("Button1", "Create");

            // a descriptor with its tiles for each .jpg, subfolders too; the .png skipped; one collection naming each image
            string images = Path.Combine(output, "output_images");
            foreach (string name in new[] { "wide", "sub/tall", "sub/wide", "my.photo" })
            {
                Assert.Equal("256", (string)XDocument.Load(Path.Combine(images, name + ".xml")).Root.Attribute("TileSize"));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(images, name + "_files"), "*.jpg", SearchOption.AllDirectories));
            }
            Assert.False(File.Exists(Path.Combine(images, "other.xml")));
            XElement collection = XDocument.Load(Path.Combine(output, "output.xml")).Root;
            // Each Source has the output_images/ prefix and any leading slash stripped, so
            // "output_images/sub/tall.xml" becomes "sub/tall.xml"; sorting makes the check
            // independent of the collection's order.
            Assert.Equal(new[] { "my.photo.xml", "sub/tall.xml", "sub/wide.xml", "wide.xml" },
                collection.Descendants(Ns + "I").Select(i => ((string)i.Attribute("Source")).Replace("output_images/", "").TrimStart('/')).OrderBy(s => s));
            // Both wide.jpg files must keep their own descriptor: the subfolder image is 200 wide,
            // against 600 for the top-level one.
            Assert.Equal("200", (string)XDocument.Load(Path.Combine(images, "sub/wide.xml")).Root.Element(Ns + "Size").Attribute("Width"));
        }
    }
}
