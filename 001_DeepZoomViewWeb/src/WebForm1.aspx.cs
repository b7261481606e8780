using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Microsoft.DeepZoomTools;

namespace DeepZoomView.Web {
    public partial class WebForm1 : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
        }
        private static List<string> GetImagesInDirectory(string path) {
            return GetImagesInDirectory(new DirectoryInfo(path));
        }

        private static List<string> GetImagesInDirectory(DirectoryInfo di) {
            List<string> output = new List<string>();

            // All the files in the path
            foreach (FileInfo fi in di.GetFiles("*.jpg")) {
                output.Add(fi.FullName);
            }
            // All the files in the subdirectories
            foreach (DirectoryInfo subdi in di.GetDirectories()) {
                output.AddRange(GetImagesInDirectory(subdi));
            }
            return output;
        }

        protected void Button1_Click(object sender, EventArgs e) {
            string inputImagesBaseFolderPath = ConfigurationManager.AppSettings["InputImagesFolder"] ?? @"E:\Images\";
            string outputImagesBaseFolderPath = ConfigurationManager.AppSettings["OutputImagesFolder"] ?? @"C:\Documents and Settings\Administrator\Desktop\DeepZoomGen\DZ.Web\ClientBin\GeneratedImages";
            List<string> imagePaths = GetImagesInDirectory(inputImagesBaseFolderPath);
            List<string> descriptorPaths = new List<string>();
            foreach (string imagePath in imagePaths) {
                ImageCreator imageCreator = new ImageCreator();
                // Set maximum dimension of a single tile, in pixels:
                imageCreator.TileSize = 256;
                // Set image file format of tiles:
                imageCreator.TileFormat = ImageFormat.Jpg;
                // Set image compression quality for JPEG format tiles:
                imageCreator.ImageQuality = 1.0;
                // Set number of extra pixels on each edge of each tile:
                imageCreator.TileOverlap = 0;

                string outputImagePath = outputImagesBaseFolderPath + @"\output_images\" + Path.ChangeExtension(imagePath.Substring(Path.GetFullPath(inputImagesBaseFolderPath).Length), ".xml");
                imageCreator.Create(imagePath, outputImagePath);
                descriptorPaths.Add(outputImagePath);
            }
            // Create XML file:
            CollectionCreator collectionCreator = new CollectionCreator();
            // Set maximum dimension of a single tile, in pixels:
            collectionCreator.TileSize = 256;
            // Set image file format of tiles:
            collectionCreator.TileFormat = ImageFormat.Jpg;
            // Set the maximum number of levels to generate.
            collectionCreator.MaxLevel = 8;
            // Set image compression quality for JPEG format tiles:
            collectionCreator.ImageQuality = 1.0;
            // Write collection XML file and tile images:
            collectionCreator.Create(descriptorPaths, outputImagesBaseFolderPath + @"\output");
        }
    }
}
