using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class WebForm1Tests
    {
        static readonly XNamespace Ns = "http://schemas.microsoft.com/deepzoom/2008";

        static string Setting(string key)
        {
            XDocument config = XDocument.Load(Path.Combine(Browser.RepoRoot, "001_DeepZoomViewWeb/src/web.config"));
            return config.Descendants("add").First(a => (string)a.Attribute("key") == key).Attribute("value").Value;
        }

        static void MakeImage(string path, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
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
            foreach (string dir in new[] { input, output }) if (Directory.Exists(dir)) Directory.Delete(dir, true);
            MakeImage(Path.Combine(input, "wide.jpg"), 600, 400, System.Drawing.Imaging.ImageFormat.Jpeg);
            MakeImage(Path.Combine(input, "sub", "tall.jpg"), 300, 700, System.Drawing.Imaging.ImageFormat.Jpeg);
            MakeImage(Path.Combine(input, "other.png"), 50, 50, System.Drawing.Imaging.ImageFormat.Png);

            var browser = new Browser();
            browser.Get("/DeepZoomView/WebForm1.aspx");
            browser.PostBack("Button1", "Create");

            string images = Path.Combine(output, "output_images");
            foreach (var expected in new[] { new { Name = "wide", Width = 600, Height = 400, Cols = 3, Rows = 2 }, new { Name = "tall", Width = 300, Height = 700, Cols = 2, Rows = 3 } })
            {
                XElement image = XDocument.Load(Path.Combine(images, expected.Name + ".xml")).Root;
                Assert.Equal("256", (string)image.Attribute("TileSize"));
                Assert.Equal("0", (string)image.Attribute("Overlap"));
                Assert.Equal(expected.Width, (int)image.Element(Ns + "Size").Attribute("Width"));
                Assert.Equal(expected.Height, (int)image.Element(Ns + "Size").Attribute("Height"));
                string files = Path.Combine(images, expected.Name + "_files");
                Assert.Equal(expected.Cols * expected.Rows, Directory.GetFiles(Path.Combine(files, "10")).Length);
                Assert.True(File.Exists(Path.Combine(files, "10", (expected.Cols - 1) + "_" + (expected.Rows - 1) + ".jpg")));
                using (Image single = Image.FromFile(Path.Combine(files, "0", "0_0.jpg"))) Assert.Equal(1, single.Width);
            }
            Assert.False(File.Exists(Path.Combine(images, "other.xml")));

            XElement collection = XDocument.Load(Path.Combine(output, "output.xml")).Root;
            Assert.Equal(new[] { "tall.xml", "wide.xml" }, collection.Descendants(Ns + "I").Select(i => Path.GetFileName((string)i.Attribute("Source"))).OrderBy(s => s));
            Assert.True(File.Exists(Path.Combine(output, "output_files", "8", "0_0.jpg")));
        }
    }
}
