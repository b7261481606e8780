// Stand-in for Microsoft.DeepZoomTools (not served by any registry): ImageCreator and CollectionCreator
// write Deep Zoom images and collections with System.Drawing. Only the members the program calls.
// Like the library on its own platform, it takes '\' as a path separator.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.DeepZoomTools
{
    /// <summary>
    /// Writes Deep Zoom images and collections with System.Drawing, after turning each '\' in a
    /// path into the local separator. ImageCreator scales the source once per level, from ceil(log2
    /// of the longer side) down to 0, halving each time; a 1000x600 image gives levels 10 to 0. At
    /// each level it cuts tiles of TileSize plus TileOverlap on each side, clipped to the level's
    /// edges, into &lt;name&gt;_files/&lt;level&gt;/&lt;col&gt;_&lt;row&gt;.&lt;ext&gt;, and then
    /// writes the .xml descriptor with the full size. CollectionCreator reads the descriptors and
    /// tile folders that ImageCreator made, so those images must exist first. For each image it
    /// takes tile 0_0 at the lower of MaxLevel and that image's top level. At level L, an image's
    /// Morton number places it in a 2^L-pixel cell, and each tile holds TileSize/2^L cells per
    /// side.
    /// </summary>
    public enum ImageFormat { Jpg, Png }

    public abstract class CreatorBase
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/deepzoom/2008";

        public int TileSize { get; set; } = 256;
        public ImageFormat TileFormat { get; set; } = ImageFormat.Jpg;
        public double ImageQuality { get; set; } = 0.95;

        internal string Extension { get { return TileFormat == ImageFormat.Png ? "png" : "jpg"; } }

        internal static string Local(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        // The descriptor is destination with .xml; tiles go to destination_files/<level>/<col>_<row>.<ext>.
        internal static string FilesFolder(string descriptor)
        {
            return Path.Combine(Path.GetDirectoryName(descriptor), Path.GetFileNameWithoutExtension(descriptor) + "_files");
        }

        internal static int MaxLevelOf(int width, int height)
        {
            return (int)Math.Ceiling(Math.Log(Math.Max(width, height), 2));
        }

        internal void Save(Bitmap bitmap, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (TileFormat == ImageFormat.Png)
            {
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                return;
            }
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Round(Math.Max(0, Math.Min(1, ImageQuality)) * 100));
                bitmap.Save(path, jpeg, parameters);
            }
        }

        internal static Bitmap Scaled(Image source, int width, int height)
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, 0, 0, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }
    }

    public class ImageCreator : CreatorBase
    {
        public int TileOverlap { get; set; }

        public void Create(string source, string destination)
        {
            string descriptor = Path.ChangeExtension(Local(destination), ".xml");
            string files = FilesFolder(descriptor);
            using (Image image = Image.FromFile(Local(source)))
            {
                int maxLevel = MaxLevelOf(image.Width, image.Height);
                for (int level = maxLevel; level >= 0; level--)
                {
                    double scale = Math.Pow(2, level - maxLevel);
                    int w = (int)Math.Ceiling(image.Width * scale), h = (int)Math.Ceiling(image.Height * scale);
                    using (Bitmap levelImage = Scaled(image, w, h))
                    {
                        for (int col = 0; col * TileSize < w; col++)
                            for (int row = 0; row * TileSize < h; row++)
                            {
                                int x = Math.Max(0, col * TileSize - TileOverlap), y = Math.Max(0, row * TileSize - TileOverlap);
                                int right = Math.Min(w, (col + 1) * TileSize + TileOverlap), bottom = Math.Min(h, (row + 1) * TileSize + TileOverlap);
                                using (Bitmap tile = levelImage.Clone(new Rectangle(x, y, right - x, bottom - y), levelImage.PixelFormat))
                                    Save(tile, Path.Combine(files, level.ToString(), col + "_" + row + "." + Extension));
                            }
                    }
                }
                new XDocument(new XElement(Ns + "Image",
                    new XAttribute("TileSize", TileSize), new XAttribute("Overlap", TileOverlap), new XAttribute("Format", Extension),
                    new XElement(Ns + "Size", new XAttribute("Width", image.Width), new XAttribute("Height", image.Height)))).Save(descriptor);
            }
        }
    }

    public class CollectionCreator : CreatorBase
    {
        public int MaxLevel { get; set; } = 8;

        // Each image gets a Morton number n; at level L it is a 2^L square cell at (x, y) decoded from n.
        public void Create(List<string> images, string destination)
        {
            string descriptor = Path.ChangeExtension(Local(destination), ".xml");
            string files = FilesFolder(descriptor);
            Directory.CreateDirectory(Path.GetDirectoryName(descriptor));
            Uri baseUri = new Uri(descriptor);
            XElement items = new XElement(Ns + "Items");
            List<Image> thumbnails = new List<Image>();
            try
            {
                for (int n = 0; n < images.Count; n++)
                {
                    string imageDescriptor = Local(images[n]);
                    XElement size = XDocument.Load(imageDescriptor).Root.Element(Ns + "Size");
                    int width = (int)size.Attribute("Width"), height = (int)size.Attribute("Height");
                    string folder = FilesFolder(imageDescriptor);
                    int level = Math.Min(MaxLevel, MaxLevelOf(width, height));
                    string tile = Directory.GetFiles(Path.Combine(folder, level.ToString()), "0_0.*").First();
                    thumbnails.Add(Image.FromFile(tile));
                    items.Add(new XElement(Ns + "I", new XAttribute("Id", n), new XAttribute("N", n),
                        new XAttribute("Source", Uri.UnescapeDataString(baseUri.MakeRelativeUri(new Uri(imageDescriptor)).ToString())),
                        new XElement(Ns + "Size", new XAttribute("Width", width), new XAttribute("Height", height))));
                }
                for (int level = 0; level <= MaxLevel; level++)
                {
                    int cell = 1 << level, perTile = Math.Max(1, TileSize / cell);
                    foreach (var group in Enumerable.Range(0, images.Count).GroupBy(n => new Point(MortonX(n) / perTile, MortonY(n) / perTile)))
                    {
                        using (Bitmap tile = new Bitmap(Math.Min(TileSize, perTile * cell), Math.Min(TileSize, perTile * cell)))
                        {
                            using (Graphics g = Graphics.FromImage(tile))
                                foreach (int n in group)
                                {
                                    Image thumbnail = thumbnails[n];
                                    double fit = (double)cell / Math.Max(thumbnail.Width, thumbnail.Height);
                                    g.DrawImage(thumbnail, (MortonX(n) % perTile) * cell, (MortonY(n) % perTile) * cell,
                                        Math.Max(1, (int)(thumbnail.Width * fit)), Math.Max(1, (int)(thumbnail.Height * fit)));
                                }
                            Save(tile, Path.Combine(files, level.ToString(), group.Key.X + "_" + group.Key.Y + "." + Extension));
                        }
                    }
                }
            }
            finally
            {
                thumbnails.ForEach(t => t.Dispose());
            }
            new XDocument(new XElement(Ns + "Collection",
                new XAttribute("MaxLevel", MaxLevel), new XAttribute("TileSize", TileSize), new XAttribute("Format", Extension),
                new XAttribute("NextItemId", images.Count), items)).Save(descriptor);
        }

        private static int MortonX(int n) { return Compact(n); }

        private static int MortonY(int n) { return Compact(n >> 1); }

        private static int Compact(int n)
        {
            int result = 0;
            for (int bit = 0; n > 0; bit++, n >>= 2)
                result |= (n & 1) << bit;
            return result;
        }
    }
}
