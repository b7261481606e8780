/*
 * Handles a user control that takes one or more files from a RadUpload and stores each one as a
 * row in the Firebird table import_file, linked to the document id held in iddok. Page_Load sets
 * iddok from the session, or to "0" in "new" mode, and may hide the upload area. Button2_Click,
 * which ASP.NET runs after Page_Load on a postback, reads each upload and its form fields and
 * passes the bytes to processFile. When a file's unzip field is "1", a .zip archive is unpacked
 * first. processFile builds the row, re-encoding raster images to JPEG with a thumbnail and
 * sometimes a preview, and inserts it. After the loop a client script is registered that either
 * refreshes the list or closes the dialog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using FirebirdSql.Data.FirebirdClient;
using ICSharpCode.SharpZipLib.Zip;

namespace CyleLio.uc
{
    public class ep_Upload : System.Web.UI.UserControl
    {
        /// <summary>
        /// Document id written into IDDOK and IDDOK_ID. A new control instance is made for each
        /// request, so Page_Load must set this before Button2_Click reads it. It stays "" when the
        /// query string has no iddok.
        /// </summary>
        string iddok = "";

        protected System.Web.UI.HtmlControls.HtmlGenericControl up_block;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ep_upload;
        protected Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected Telerik.Web.UI.RadUpload RadUpload1;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.TextBox TextBox8;
        protected System.Web.UI.WebControls.TextBox TextBox9;
        protected Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected System.Web.UI.WebControls.Label Label2;


        /// <summary>
        /// Does its setup only when the query string carries iddok. kam and kam_id are copied into
        /// TextBox8 and TextBox9 so that processFile can read them during the postback.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (Request.QueryString["iddok"] != null)
            {
                TextBox8.Text = Request.QueryString["kam"].ToString();
                TextBox9.Text = Request.QueryString["kam_id"].ToString();

                // Any mode other than "new" takes the id from Session["doc_iddok"] rather than
                // from the query string. If getStorage returns a value that is neither "" nor
                // "-1", the upload area is hidden and up_block is shown with that value in Label1.
                // An exception in this step leaves the form as it is.
                if (Request.QueryString["mode"].ToString() != "new")
                {
                    iddok = Session["doc_iddok"].ToString();
                    EpxDB db = new EpxDB();
                    string sDTFILE_TYPE = "";
                    try
                    {
                        sDTFILE_TYPE = db.getStorage(iddok);
                        if ((sDTFILE_TYPE != "") && (sDTFILE_TYPE != "-1"))
                        {
                            ep_upload.Visible = false;
                            Label1.Text = "Text label 1" + sDTFILE_TYPE + ".";
                            up_block.Visible = true;
                        }
                    }
                    catch (Exception) { };
                }
                else
                {
                    // "0" marks a new document, and Button2_Click uses it to choose the
                    // closeUpload script.
                    iddok = "0";
                }
            }

            if (!IsPostBack)
            {
                // Clears only the SelectedFilesCount flag from the progress area's indicators and
                // keeps the others; this is done on the first load only.
                RadProgressArea1.ProgressIndicators &= ~Telerik.Web.UI.Upload.ProgressIndicators.SelectedFilesCount;
            }

        }

        /// <summary>
        /// Builds one import_file row from byteData and, when UseDatabase is "1", inserts it
        /// through the adapter. The stored name is naziv and the description is up_desc.
        /// </summary>
        protected void processFile(string kam, string filename, string extension, int intFileLength, byte[] byteData, string up_desc, string is_type, string naziv, int i)
        {
            string up_source = "WEB";
            string file_kind = "F";
            Stream is_stream = new MemoryStream(byteData);
            DataSet dataSet = new DataSet();
            FbDataAdapter adapter = null;
            FbConnection conn = null;
            DataRow r;

            // FillSchema with AddWithKey gives the empty table its columns and key. The
            // FbCommandBuilder derives the INSERT that adapter.Update runs at the end, and the
            // connection stays open until then.
            if (ConfigurationManager.AppSettings["UseDatabase"].ToString() == "1")
            {
                conn = new FbConnection(ConfigurationManager.ConnectionStrings["FbConnection"].ConnectionString);
                adapter = new FbDataAdapter("SELECT * FROM import_file", conn);
                FbCommandBuilder builder = new FbCommandBuilder(adapter);
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                adapter.SelectCommand.CommandTimeout = 200;
                conn.Open();
                adapter.FillSchema(dataSet, SchemaType.Source, "import_file");
            }

            r = dataSet.Tables["import_file"].NewRow();
            r["UP_DESC"] = up_desc;
            r["UP_FILENAME"] = naziv;
            r["UP_LENGTH"] = intFileLength;
            r["UP_STATUS"] = "N";

            // These ten extensions mark the row as an image (IS_TYPE and file_kind "I"). Every
            // other file keeps file_kind "F" and has UP_EXT set further down.
            if ((extension == ".bmp") || (extension == ".jpg") || (extension == ".jpeg") || (extension == ".tiff") || (extension == ".tif") || (extension == ".png") || (extension == ".gif") || (extension == ".ico") || (extension == ".emf") || (extension == ".wmf"))
            {
                r["IS_TYPE"] = "I";
                file_kind = "I";
            }

            // Non-images and the .emf/.wmf vector images keep their original bytes in UP_FILE. For
            // the eight raster types, UP_FILE is replaced below by a JPEG re-encoding.
            if ((file_kind == "F") || (extension == ".emf") || (extension == ".wmf"))
            {
                r["UP_FILE"] = byteData;
            }

            if ((extension == ".bmp") || (extension == ".jpg") || (extension == ".jpeg") || (extension == ".tiff") || (extension == ".tif") || (extension == ".png") || (extension == ".gif") || (extension == ".ico"))
            {
                Bitmap imgPhoto = new Bitmap(is_stream);
                MemoryStream resStream = new MemoryStream();
                imgPhoto.Save(resStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                r["UP_FILE"] = resStream.ToArray();
                resStream.Dispose();

                // The thumbnail fits in 350x350 and keeps the aspect ratio, using integer
                // division. For example, 1600x1200 gives 350x262 (1200*350/1600 = 262.5,
                // truncated), 1200x1600 gives 262x350, and a square gives 350x350.
                int width = imgPhoto.Width;
                int height = imgPhoto.Height;
                int maxSize = 350;
                int newWidth;
                int newHeight;
                if (width > height)
                {
                    newWidth = maxSize;
                    newHeight = height * maxSize / width;
                }
                else if (height > width)
                {
                    newWidth = width * maxSize / height;
                    newHeight = maxSize;
                }
                else
                {
                    newWidth = maxSize;
                    newHeight = maxSize;
                }

                System.Drawing.Image image = imgPhoto.GetThumbnailImage(newWidth, newHeight, null, System.IntPtr.Zero);
                MemoryStream memStream = new MemoryStream();
                image.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                r["UP_FILE_I"] = memStream.ToArray();
                memStream.Dispose();
                r["UP_I_TYPE"] = "jpg";
                r["UP_I_WIDTH"] = newWidth;
                r["UP_I_HEIGHT"] = newHeight;

                // The first Bitmap has already read the stream, so it is rewound before the image
                // is decoded again for the preview.
                is_stream.Position = 0;
                Bitmap orig = new Bitmap(is_stream);
                // A preview is made only when the image is wider than 920 or taller than 690. Its
                // longer side is then set to 920, so 3000x2000 becomes 920x613, and the preview's
                // JPEG size goes to UP_I_LENGTH. Smaller images get neither UP_FILE_P nor
                // UP_I_LENGTH.
                if ((orig.Width > 920) || (orig.Height > 690))
                {
                    int origWidth = orig.Width;
                    int origHeight = orig.Height;
                    int maxw = 920;
                    int lnewWidth;
                    int lnewHeight;
                    if (origWidth > origHeight)
                    {
                        lnewWidth = maxw;
                        lnewHeight = origHeight * maxw / origWidth;
                    }
                    else if (origHeight > origWidth)
                    {
                        lnewWidth = origWidth * maxw / origHeight;
                        lnewHeight = maxw;
                    }
                    else
                    {
                        lnewWidth = maxw;
                        lnewHeight = maxw;
                    }

                    Bitmap bmpResult = new Bitmap(orig, lnewWidth, lnewHeight);
                    MemoryStream previewStream = new MemoryStream();
                    bmpResult.Save(previewStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    r["UP_FILE_P"] = previewStream.ToArray();
                    int previewLength = Convert.ToInt32(previewStream.Length);
                    r["UP_I_LENGTH"] = previewLength;
                    previewStream.Dispose();
                    bmpResult.Dispose();
                }
            }

            // Both document columns get the same iddok value, which is "0" for a new document.
            r["IDDOK_ID"] = iddok;
            r["IDDOK"] = iddok;
            r["UP_DATE"] = DateTime.Now;
            r["UP_SOURCE"] = up_source;
            r["UP_ACTIVE"] = "1";
            r["UP_VERSION"] = "1";
            // Only non-images get UP_EXT; images get UP_PREVIEW "1" instead.
            if (file_kind == "F")
            {
                r["UP_EXT"] = extension;
            }
            if (file_kind == "I")
            {
                r["UP_PREVIEW"] = "1";
            }
            r["UP_MODIFIED"] = DateTime.Now;

            // The test is on TextBox8 (kam), but the stored IDKAM is kam_id from TextBox9. If that
            // text is not an integer, the column is left unset.
            if (TextBox8.Text != "")
            {
                try
                {
                    r["IDKAM"] = Convert.ToInt32(TextBox9.Text);
                }
                catch (Exception) { };
            }

            // When UseSifrarnik is "1", UP_USER takes the first column of the first row of the
            // DTSIFRARNIKA table returned by getTable.
            if (ConfigurationManager.AppSettings["UseSifrarnik"].ToString() == "1")
            {
                EpxDB db = new EpxDB();
                DataSet sifrarnik = db.getTable("DTSIFRARNIKA", "DTSIFRA", "", "").retData;
                if (sifrarnik != null)
                {
                    r["UP_USER"] = sifrarnik.Tables["DTSIFRARNIKA"].Rows[0][0];
                }
            }

            dataSet.Tables["import_file"].Rows.Add(r);

            // The row is written only when UseDatabase is "1", and the connection is closed
            // afterwards.
            if (ConfigurationManager.AppSettings["UseDatabase"].ToString() == "1")
            {
                adapter.Update(dataSet, "import_file");
                conn.Close();
            }
        }

        /// <summary>
        /// Stores every file in RadUpload1, and returns at once when nothing was uploaded.
        /// </summary>
        protected void Button2_Click(object sender, System.EventArgs e)
        {
            bool hasFiles = RadUpload1.UploadedFiles.Count > 0;
            if (!hasFiles)
            {
                return;
            }

            string zip_mode = "";
            byte[] byteData = new byte[1];
            Label1.Text = "";

            for (int i = 0; i < RadUpload1.UploadedFiles.Count; i++)
            {
                int intFileLength = Convert.ToInt32(RadUpload1.UploadedFiles[i].ContentLength);
                string full_name = RadUpload1.UploadedFiles[i].FileName;
                string filename = Path.GetFileName(full_name);
                string extension = Path.GetExtension(full_name).ToLower();
                // These session values are overwritten for each file, so after the loop they hold
                // the last upload's name and extension.
                Session["file_name"] = filename;
                Session["file_ext"] = extension;
                string is_type = extension;
                string naziv = filename;

                try
                {
                    // If the buffer for the upload's size cannot be allocated, Label2 reports it
                    // and the handler returns. Files later in the list are then not stored, while
                    // earlier ones already were.
                    byteData = new byte[intFileLength];
                }
                catch (Exception) { Label2.Text = "Datoteka " + filename.ToLower() + " je prevelika za učitavanje u web posluživač!"; return; }

                // A non-empty naziv field replaces the uploaded file name as the stored name.
                // up_desc, unzip, folder and subfolder are also per-file fields, and folder and
                // subfolder go only into the session.
                string field_naziv = RadUpload1.UploadedFiles[i].GetFieldValue("naziv");
                if (!((field_naziv == "") || (field_naziv == null)))
                {
                    naziv = field_naziv;
                }
                string up_desc = RadUpload1.UploadedFiles[i].GetFieldValue("up_desc");
                string unzip = RadUpload1.UploadedFiles[i].GetFieldValue("unzip");
                string folder = RadUpload1.UploadedFiles[i].GetFieldValue("folder");
                string subfolder = RadUpload1.UploadedFiles[i].GetFieldValue("subfolder");
                Session["up_folder"] = folder;
                Session["up_subfolder"] = subfolder;

                // Fills byteData from the upload stream with a single Read of intFileLength bytes.
                RadUpload1.UploadedFiles[i].InputStream.Read(byteData, 0, intFileLength);

                if ((unzip != null) && (extension == ".zip"))
                {
                    if ((unzip == "1") && (extension == ".zip"))
                    {
                        zip_mode = "1";
                        // The archive is written to a temp file named after Session["UserFolder"]
                        // and reopened with ZipInputStream. That file is deleted afterwards even
                        // if unpacking throws, and exceptions from either step are swallowed.
                        string zip_path = ConfigurationManager.AppSettings["TempFolder"] + "\\" + Session["UserFolder"].ToString() + ".zip";
                        FileStream newFile = new FileStream(zip_path, FileMode.Create, FileAccess.Write);
                        newFile.Write(byteData, 0, intFileLength);
                        newFile.Close();

                        try
                        {
                            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(zip_path)))
                            {
                                ZipEntry entry;
                                // Entries with an empty name, directory entries, anything under
                                // __MACOSX and the listed executable, script and nested .zip types
                                // are skipped. Every other entry is stored as its own row, with
                                // its entry name as naziv and up_desc taken from the archive's
                                // field.
                                while ((entry = zipStream.GetNextEntry()) != null)
                                {
                                    naziv = entry.Name;
                                    if ((naziv == string.Empty) || !entry.IsFile)
                                    {
                                        continue;
                                    }
                                    if (entry.Name.IndexOf("__MACOSX") >= 0)
                                    {
                                        continue;
                                    }
                                    is_type = "";
                                    extension = Path.GetExtension(naziv).ToLower();
                                    if ((extension == ".exe") || (extension == ".dll") || (extension == ".bat") || (extension == ".cmd") || (extension == ".com") || (extension == ".js") || (extension == ".vbs") || (extension == ".msi") || (extension == ".scr") || (extension == ".zip"))
                                    {
                                        continue;
                                    }
                                    is_type = extension;
                                    using (MemoryStream entryData = new MemoryStream())
                                    {
                                        // The entry's declared size is not used. Data is copied in
                                        // 4096-byte chunks until Read returns 0, and intFileLength
                                        // is taken from the collected bytes.
                                        byte[] chunk = new byte[4096];
                                        int count;
                                        while ((count = zipStream.Read(chunk, 0, chunk.Length)) > 0)
                                        {
                                            entryData.Write(chunk, 0, count);
                                        }
                                        byteData = entryData.ToArray();
                                    }
                                    intFileLength = byteData.Length;
                                    processFile(full_name, filename, extension, intFileLength, byteData, up_desc, is_type, naziv, i);
                                }
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            File.Delete(zip_path);
                        }
                        catch (Exception) { }
                    }
                }

                // The upload is stored as a single file when unzip is absent or not "1", or when
                // no archive has been unpacked so far in this click. Once zip_mode is "1", it
                // stays "1" for the rest of the loop.
                if ((unzip == null) || (unzip != "1") || (zip_mode != "1"))
                {
                    processFile(full_name, filename, extension, intFileLength, byteData, up_desc, is_type, naziv, i);
                }
            }

            // When iddok is "0" (new mode), the handler registers closeUpload(). Any other value,
            // including "", registers refreshList().
            if (iddok != "0")
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "upload_done", "<script type=\"text/javascript\">refreshList();</script>");
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "upload_new", "<script type=\"text/javascript\">closeUpload();</script>");
            }
        }
    }

}
