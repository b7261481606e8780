/*
 * A user control that checks the current user against the Usuario table and, when asked, builds a
 * Deep Zoom tile set from an image stored in the Directorio table. Page_Load first copies any
 * external login values into the session keys the rest of the control reads. It then confirms the
 * user exists, redirecting to the login page if not, and registers the class with AjaxPro.
 * ButtonDZ_Click builds the output folder the first time a name is requested. It writes the stored
 * bytes as a jpg, tiles each jpg found there and builds a collection over them, then points Xaml1
 * at the folder's Xaml copy. Once that folder exists, later clicks only point Xaml1 at it, and a
 * failed build removes the folder so the next click starts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using Microsoft.DeepZoomTools;

namespace CyleLio.uc
{
    [AjaxPro.AjaxNamespace("DZ")]
    public partial class DZ : System.Web.UI.UserControl
    {
        /// <summary>
        /// Empties a folder recursively: deletes its files, recurses into each subfolder, then
        /// deletes the emptied subfolders; the folder passed in stays, but empty.
        /// </summary>
        private void deletearchivo(DirectoryInfo psCarpeta)
        {
            FileInfo[] lsFiles = psCarpeta.GetFiles();
            for (int i = 0; i < lsFiles.Length; i++)
            {
                lsFiles[i].Delete();
            }
            DirectoryInfo[] lsDirectorys = psCarpeta.GetDirectories();
            for (int i = 0; i < lsDirectorys.Length; i++)
            {
                deletearchivo(lsDirectorys[i]);
            }
            // Subfolders are deleted without recursion, which only succeeds on empty folders, so
            // the recursive pass above must run first.
            lsDirectorys = psCarpeta.GetDirectories();
            for (int i = 0; i < lsDirectorys.Length; i++)
            {
                lsDirectorys[i].Delete();
            }
        }

        private static bool IsWithinFolder(String basePath, String path)
        {
            String root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            String full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return String.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static List<String> wucMethod(String location)
        {
            return GetFiles(new DirectoryInfo(location));
        }

        /// <summary>
        /// Depth first, each folder's own jpg paths come before those of its subfolders.
        /// </summary>
        private static List<String> GetFiles(DirectoryInfo directory)
        {
            List<String> workbooks = new List<String>();
            foreach (FileInfo file in directory.GetFiles("*.jpg"))
                workbooks.Add(file.FullName);
            foreach (DirectoryInfo subdirectory in directory.GetDirectories())
                workbooks.AddRange(GetFiles(subdirectory));
            return workbooks;
        }
        /// <summary>
        /// A null identity name becomes an empty string, and single quotes are doubled so the name
        /// stays inside the SQL literal. With no matching row the result is an empty string and the
        /// session is left unchanged.
        /// </summary>
        protected string fetchName()
        {
            EpxDB epx = new EpxDB();
            DataSet ds;
            string name;

            name = "";
            ds = epx.getTable("Usuario", "TipNoTip, Nombre, Apellido", "UserID = '" + (Page.User.Identity.Name ?? "").Replace("'", "''") + "'", "").retData;

            if (ds != null)
            {
                if (ds.Tables["Usuario"].Rows.Count > 0)
                {
                    HttpContext.Current.Session["TipNoTip"] = ds.Tables["Usuario"].Rows[0]["TipNoTip"].ToString();
                    name = ds.Tables["Usuario"].Rows[0]["Nombre"].ToString() + " " + ds.Tables["Usuario"].Rows[0]["Apellido"].ToString();
                }
            }

            return name;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            EpxDB epx;
            string sUsuario;
            DataSet ds;

            // Only on first load, so values posted back by the text boxes are not replaced by the
            // query string.
            if (!IsPostBack && Request.QueryString["dz"] != null)
            {
                TextBoxDZ.Text = Request.QueryString["dz"].ToString();
                TextBoxDZV.Text = Request.QueryString["dzv"].ToString();
            }

            // A non-empty external login wins over everything else and also brings its own DZd and
            // type values.
            if ((Session["LoginExterno"] != null) && (Session["LoginExterno"].ToString() != ""))
            {
                Session["Login"] = Session["LoginExterno"];
                HttpContext.Current.Session["DZd"] = Session["DZdExterno"];
                HttpContext.Current.Session["TipNoTip"] = Session["TipExterno"];
            }

            epx = new EpxDB();
            sUsuario = "";
            // A login already in the session is preferred over the authenticated identity name.
            if (HttpContext.Current.Session["Login"] != null)
            {
                sUsuario = HttpContext.Current.Session["Login"].ToString();
            }
            else
            {
                sUsuario = Page.User.Identity.Name;
            }

            ds = epx.getTable("Usuario", "TipNoTip", "UserID = '" + (sUsuario ?? "").Replace("'", "''") + "'", "").retData;
            // Response.Redirect with only a URL ends the response, so code below does not run for
            // an unknown user.
            if (ds == null)
            {
                Response.Redirect("~/Login.aspx");
            }
            if (ds != null)
            {
                if (ds.Tables["Usuario"].Rows.Count <= 0)
                {
                    Response.Redirect("~/Login.aspx");
                }
                else
                {
                    HttpContext.Current.Session["TipNoTip"] = ds.Tables["Usuario"].Rows[0]["TipNoTip"].ToString();
                    HttpContext.Current.Session["Login"] = sUsuario;
                }
            }

            // Lets client script call setVisible through AjaxPro.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(DZ));
        }

        [AjaxPro.AjaxMethod()]
        public string setVisible()
        {
            HttpContext.Current.Session["recargarxx"] = "true";
            return "ok";
        }
        public class ReturnAnswer
        {
            public ReturnAnswer()
            {

            }
            public string ret_answer;
            public string ret_num;
        }
        protected void ButtonDZ_Click(object sender, EventArgs e)
        {
            String sDZd;
            EpxDB epx;
            DataSet ds;

            // The folder name comes from TextBoxDZV, which may have been filled from the dzv query
            // value.
            sDZd = TextBoxDZV.Text;
            HttpContext.Current.Session["recargarxx"] = "true";

            // Both the folder and the jpg path inside it must resolve under uc, so a name such as
            // ..\x returns before anything is created.
            if (!IsWithinFolder(Server.MapPath("~/CtrlPlikos/uc/"), Server.MapPath("~/CtrlPlikos/uc/" + sDZd))
                || !IsWithinFolder(Server.MapPath("~/CtrlPlikos/uc/"), Server.MapPath("~/CtrlPlikos/uc/") + sDZd + "/" + sDZd + ".jpg"))
            {
                return;
            }

            // An existing folder counts as already generated and is only shown.
            if (!Directory.Exists(Server.MapPath("~/CtrlPlikos/uc/" + sDZd)))
            {
                //Creating a directory
                Directory.CreateDirectory(Server.MapPath("~/CtrlPlikos/uc/" + sDZd));
                Directory.CreateDirectory(Server.MapPath("~/CtrlPlikos/uc/" + sDZd + "/GeneratedImages"));
                File.Copy(Server.MapPath("~/CtrlPlikos/uc/Xaml.xaml"), Server.MapPath("~/CtrlPlikos/uc/" + sDZd + "/Xaml.xaml"));

                epx = new EpxDB();
                ds = epx.getTable("Directorio", "Data", "Name = '" + sDZd.Replace("'", "''") + "'", "").retData;
                if (ds != null)
                {
                    try
                    {
                        // Writes the first row's Data bytes as name\name.jpg. If no row came back,
                        // Rows[0] throws and the catch below removes the folder.
                        FileStream arc = File.Create(Server.MapPath("~/CtrlPlikos/uc/") + sDZd + "/" + sDZd + ".jpg");
                        int mydata = ((byte[])ds.Tables["Directorio"].Rows[0]["Data"]).Length;
                        arc.Write((byte[])ds.Tables["Directorio"].Rows[0]["Data"], 0, mydata);
                        arc.Close();

                        String sOrigen = Server.MapPath("~/CtrlPlikos/uc/" + sDZd);
                        String sDestino = Server.MapPath("~/CtrlPlikos/uc/" + sDZd + "/GeneratedImages");
                        // The folder was just created, so the only jpg found here is the one
                        // written above.
                        List<String> images = wucMethod(sOrigen);
                        List<String> data = new List<String>();

                        foreach (String image in images)
                        {
                            ImageCreator ic = new ImageCreator();
                            ic.TileSize = 256;
                            ic.TileFormat = ImageFormat.Jpg;
                            ic.ImageQuality = 1;
                            ic.TileOverlap = 0;
                            // Each tiled image is named after its source file inside
                            // GeneratedImages, and its descriptor is taken as that target path
                            // with an .xml extension.
                            String target = sDestino + "\\" + Path.GetFileNameWithoutExtension(image);
                            ic.Create(image, target);
                            data.Add(Path.ChangeExtension(target, ".xml"));
                        }

                        CollectionCreator ccr = new CollectionCreator();
                        ccr.TileSize = 256;
                        ccr.TileFormat = ImageFormat.Jpg;
                        ccr.MaxLevel = 8;
                        ccr.ImageQuality = 1;
                        // The collection is written as collection.xml next to the per-image
                        // output.
                        ccr.Create(data, sDestino + "\\collection.xml");

                        // Xaml1 is pointed at the folder's Xaml copy only once tiling and the
                        // collection have both succeeded.
                        Xaml1.Source = "~/CtrlPlikos/uc/" + sDZd + "/Xaml.xaml";
                    }
                    catch (Exception)
                    {
                        // Deleting the whole folder means a later click with the same name takes
                        // the creation branch again instead of showing partial output.
                        Directory.Delete(Server.MapPath("~/CtrlPlikos/uc/" + sDZd), true);
                    }
                }
                else
                {
                    Directory.Delete(Server.MapPath("~/CtrlPlikos/uc/" + sDZd), true);
                }
            }
            else
            {
                Xaml1.Source = "~/CtrlPlikos/uc/" + sDZd + "/Xaml.xaml";
            }
        }
    }
}
