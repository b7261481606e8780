/*
 * Sends stored images, HTML texts and document files from database rows to the browser, picking
 * what to send from the query-string keys that are present. Page_Load runs its branches in order:
 * i, s, d and p each load one row by id, check access against session values and write that row's
 * content. Then x picks one output for the document whose id is held in Session["tkabsid"]. The
 * branches are separate ifs, so a request with several keys can get several bodies written in
 * sequence. SqlText prepares each id for a filter string, CropImageFile cuts square previews for
 * p, and refreshContent serves a name lookup to client script.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using AjaxPro;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CyleLio.uc
{
    /// <summary>
    /// Client script calls refreshContent under the ViewImage namespace, using the proxy that the
    /// registration in Page_Load emits.
    /// </summary>
    [AjaxNamespace("ViewImage")]
    public class ViewImage : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        /// <summary>
        /// docnum and doccon are filled only by the x=docnum branch.
        /// </summary>
        protected TextBox docnum;
        protected HtmlGenericControl doccon;

        /// <summary>
        /// The access checks differ by branch. A row passes when javno is "1", when its fw equals
        /// the current session value, or when Session["administrator"] is "true". The s, d and p
        /// branches also accept skupno "1".
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            EpxDB myDB;
            DataSet myData;
            String key = "";
            String fw_value = "";
            String id = "";
            String snum = "";
            int contentLength = 0;
            int height = 0;
            int width = 0;
            FileStream fs = null;
            long numBytes = 0;
            byte[] fileData = null;
            DataRow row;
            byte[] bytes = null;

            // Registration runs on each load so that the rendered page carries the script proxy
            // for refreshContent.
            Utility.RegisterTypeForAjax(typeof(ViewImage));
            myDB = new EpxDB();

            // Response.Redirect with a single argument ends the response, so none of the branches
            // below run without this session value.
            if (Session["odprt_plan"] == null)
                Response.Redirect("Login.aspx");

            #region slika
            if (Request.QueryString["i"] != null && Request.QueryString["i"] != "")
            {
                key = Request.QueryString["i"];
                // SqlText doubles quotes, so an id of a'b is placed in the filter as 'a''b'.
                myData = myDB.getTable("ssb_images", "*", "id = '" + SqlText(key) + "'", "").retData;
                if (myData != null)
                {
                    row = myData.Tables["ssb_images"].Rows[0];
                    // Convert.ToString turns a missing tkadminAdvanced into "", so the fw test
                    // still compares strings. Unlike the later branches, skupno is not checked
                    // here.
                    if (row["fw"].ToString() == Convert.ToString(Session["tkadminAdvanced"]) ||
                        Session["administrator"].ToString() == "true" ||
                        row["javno"].ToString() == "1")
                    {
                        // u picks the disposition. With "d" the file is offered as an attachment
                        // download. With "t" it is shown inline as PNG, and any other value,
                        // including none, shows it inline as JPEG. The filename comes from n in
                        // each case.
                        if (Request.QueryString["u"] != "d")
                        {
                            if (Request.QueryString["u"] == "t")
                                Response.ContentType = "image/png";
                            else
                                Response.ContentType = "image/jpeg";
                            Response.AddHeader("Content-Disposition", "inline; filename=" + Request.QueryString["n"].ToString());
                        }
                        else
                        {
                            Response.ContentType = "application/octet-stream";
                            Response.AddHeader("Content-Disposition", "attachment; filename=" + Request.QueryString["n"].ToString());
                        }
                        try
                        {
                            // The slika column must hold a byte array. If the write fails, the
                            // exception is swallowed and the headers go out with no body.
                            Response.BinaryWrite((byte[]) row["slika"]);
                        }
                        catch (Exception ex)
                        {
                            var sporocilo = ex.ToString();
                        }
                    }
                }
            }
            #endregion

            #region besedilo
            if (Request.QueryString["s"] != null && Request.QueryString["s"] != "")
            {
                key = Request.QueryString["s"];
                myData = myDB.getTable("documents_static", "*", "id = '" + SqlText(key) + "'", "").retData;
                if (myData != null)
                {
                    fw_value = "";
                    // Without a session value fw_value stays "", so the owner test compares fw
                    // against the empty string.
                    if (Session["tkadminAdvanced"] != null)
                        fw_value = Session["tkadminAdvanced"].ToString();

                    row = myData.Tables["documents_static"].Rows[0];
                    if (row["javno"].ToString() == "1" ||
                        row["fw"].ToString() == fw_value ||
                        row["skupno"].ToString() == "1" ||
                        Session["administrator"].ToString() == "true")
                    {
                        Response.ContentType = "text/html";
                        try
                        {
                            // vsebina is written as raw HTML with no encoding.
                            Response.Write(row["vsebina"]);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            #endregion

            #region dokument
            if (Request.QueryString["d"] != null && Request.QueryString["d"] != "")
            {
                id = Request.QueryString["d"];
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(id) + "'", "").retData;
                if (myData != null)
                {
                    fw_value = "";
                    if (Session["tkadminAdvanced"] != null)
                        fw_value = Session["tkadminAdvanced"].ToString();

                    row = myData.Tables["documents"].Rows[0];
                    if (row["javno"].ToString() == "1" ||
                        row["fw"].ToString() == fw_value ||
                        row["skupno"].ToString() == "1" ||
                        Session["administrator"].ToString() == "true")
                    {
                        snum = row["fname"].ToString();
                        // velikost supplies Content-Length, so it must be numeric text, or
                        // Convert.ToInt32 throws.
                        contentLength = Convert.ToInt32(row["velikost"].ToString());
                        // Clear discards any body that the i and s branches already buffered in
                        // this request.
                        Response.Clear();
                        Response.Buffer = true;
                        Response.ContentType = "application/octet-stream";
                        Response.AddHeader("Content-Length", contentLength.ToString());
                        try
                        {
                            Response.BinaryWrite((byte[]) row["data"]);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            #endregion

            #region predogled
            if (Request.QueryString["p"] != null && Request.QueryString["p"] != "")
            {
                key = Request.QueryString["p"];
                // The mere presence of a selects the archive table. Otherwise the current table is
                // queried, with "id" passed as the fourth argument.
                if (Request.QueryString["a"] == null)
                    myData = myDB.getTable("ssb_images", "*", "id = '" + SqlText(key) + "'", "id").retData;
                else
                    myData = myDB.getTable("ssb_images_arhiv", "*", "id = '" + SqlText(key) + "'", "").retData;

                if (myData == null)
                {
                    // When no row set comes back, the placeholder file is read whole in a single
                    // Read call and sent without a content type being set.
                    fs = new FileStream(Server.MapPath("~/images/noimage.jpg"), FileMode.Open);
                    numBytes = fs.Length;
                    fileData = new byte[(int) numBytes];
                    fs.Read(fileData, 0, (int) numBytes);
                    fs.Close();
                    Response.BinaryWrite(fileData);
                }
                else
                {
                    fw_value = "";
                    // With k=1 the session is ignored, and the owner test passes only for rows
                    // whose fw is "public".
                    if (Request.QueryString["k"] != null && Request.QueryString["k"].ToString() == "1")
                    {
                        fw_value = "public";
                    }
                    else if (Session["tkadminAdvanced"] != null)
                    {
                        fw_value = Session["tkadminAdvanced"].ToString();
                    }

                    row = myData.Tables[0].Rows[0];
                    if (row["javno"].ToString() == "1" ||
                        row["fw"].ToString() == fw_value ||
                        row["skupno"].ToString() == "1" ||
                        Session["administrator"].ToString() == "true")
                    {
                        Response.ContentType = "image/jpeg";
                        // With w present, a square of visina×visina is cut from the horizontal
                        // centre. For example, sirina 800 and visina 600 give a 600×600 crop
                        // starting at x=(800−600)/2=100.
                        if (Request.QueryString["w"] != null)
                        {
                            try
                            {
                                width = Convert.ToInt32(row["sirina"].ToString());
                                height = Convert.ToInt32(row["visina"].ToString());
                                Response.BinaryWrite(CropImageFile((byte[]) row["slika"], height, height, (width - height) / 2, 0));
                            }
                            catch (Exception)
                            {
                                // Missing sizes or an image that cannot be read land here, and the
                                // full stored image is sent instead.
                                Response.BinaryWrite((byte[]) row["slika"]);
                            }
                        }
                        else
                        {
                            try
                            {
                                Response.BinaryWrite((byte[]) row["slika"]);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            #endregion

            #region izpis
            // Every x branch except close reads the document whose id is Session["tkabsid"].
            if (Request.QueryString["x"] == null)
                return;

            if (Request.QueryString["x"] == "info")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                if (myData != null)
                {
                    Response.ContentType = "text/html";
                    Response.Write("<html><body>");
                    // opis is written as raw HTML after the opening tags.
                    Response.Write(myData.Tables["documents"].Rows[0]["opis"]);
                }
            }

            if (Request.QueryString["x"] == "print")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                if (myData != null)
                {
                    Response.ContentType = "text/html";
                    Response.Write("<html>");
                    Response.Write("<head></head>");
                    // The onload handler opens the browser's print dialog as soon as the
                    // description has loaded.
                    Response.Write("<body onload=\"window.print();\">");
                    Response.Write("<div>");
                    Response.Write(myData.Tables["documents"].Rows[0]["opis"]);
                }
            }

            if (Request.QueryString["x"] == "close")
            {
                Response.ContentType = "text/html";
                Response.Write("<html><body>");
                // n is HTML-encoded before it is echoed into the docnum div.
                Response.Write("<div id=\"docnum\">" + HttpUtility.HtmlEncode(Request.QueryString["n"]) + "</div>");
            }

            if (Request.QueryString["x"] == "file")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                bytes = new byte[0];
                // This is the only branch that checks the row count before reading Rows[0].
                if (myData != null && myData.Tables["documents"].Rows.Count > 0)
                {
                    snum = myData.Tables["documents"].Rows[0]["fname"].ToString();
                    contentLength = Convert.ToInt32(myData.Tables["documents"].Rows[0]["velikost"].ToString());
                    row = myData.Tables["documents"].Rows[0];
                    bytes = (byte[]) row["data"];
                    Response.Clear();
                    Response.Buffer = true;
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + snum);
                    Response.ContentType = "application/octet-stream";
                    Response.AddHeader("Content-Length", contentLength.ToString());
                    Response.BinaryWrite(bytes);
                    Response.Flush();
                    // Response.End stops the request after the flush, so the later x branches and
                    // the page's own rendering do not run.
                    Response.End();
                }
            }

            if (Request.QueryString["x"] == "slika")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                if (myData != null)
                {
                    // Only the owner match or an administrator is accepted here and in the pdf
                    // branch. The javno and skupno flags are not consulted.
                    if (myData.Tables["documents"].Rows[0]["fw"].ToString() == Convert.ToString(Session["tkadminAdvanced"]) ||
                        Session["administrator"].ToString() == "true")
                    {
                        Response.ContentType = "image/jpeg";
                        Response.BinaryWrite((byte[]) myData.Tables["documents"].Rows[0]["data"]);
                    }
                }
            }

            if (Request.QueryString["x"] == "pdf")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                if (myData != null)
                {
                    if (myData.Tables["documents"].Rows[0]["fw"].ToString() == Convert.ToString(Session["tkadminAdvanced"]) ||
                        Session["administrator"].ToString() == "true")
                    {
                        Response.ContentType = "application/pdf";
                        // An inline disposition lets the browser display the PDF instead of saving
                        // it.
                        Response.AddHeader("Content-Disposition", "inline");
                        Response.BinaryWrite((byte[]) myData.Tables["documents"].Rows[0]["data"]);
                    }
                }
            }

            if (Request.QueryString["x"] == "docnum")
            {
                myData = myDB.getTable("documents", "*", "id = '" + SqlText(Session["tkabsid"].ToString()) + "'", "").retData;
                if (myData != null)
                {
                    // These control values appear when the page's own markup renders after
                    // Page_Load.
                    docnum.Text = Session["tkabsid"].ToString();
                    doccon.InnerHtml = myData.Tables["documents"].Rows[0]["opis"].ToString();
                }
            }
            #endregion
        }

        /// <summary>
        /// A null value stays null. Otherwise each single quote is doubled, so ab'c becomes ab''c
        /// for use inside a quoted filter.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns fname from the first imena row whose id1 matches, or "" when no row set comes
        /// back. Any exception, such as an empty result, returns "nicc".
        /// </summary>
        [AjaxMethod]
        public string refreshContent(string kateri)
        {
            EpxDB myDB;
            String id;
            DataSet myData;

            id = "";
            try
            {
                myDB = new EpxDB();
                myData = myDB.getTable("imena", "fname", "id1 = '" + SqlText(kateri) + "'", "").retData;

                if (myData != null)
                    id = myData.Tables["imena"].Rows[0]["fname"].ToString();

                return id;
            }
            catch (Exception ex)
            {
                return "nicc";
            }
        }

        /// <summary>
        /// Copies a targetW×targetH region starting at (targetX, targetY) of the source, at 1:1
        /// pixel scale, into a new bitmap and returns it JPEG-encoded. Errors in FromStream or in
        /// the bitmap constructor reach the caller, which in the p branch sends the original image.
        /// </summary>
        protected byte[] CropImageFile(byte[] imageFile, int targetW, int targetH, int targetX, int targetY)
        {
            MemoryStream ms = new System.IO.MemoryStream();

            System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(imageFile));

            // The 24-bit format has no alpha channel, which matches the JPEG output.
            System.Drawing.Bitmap target = new Bitmap(targetW, targetH, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            target.SetResolution(72, 72); // set dpi
            Graphics g = Graphics.FromImage(target);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            try
            {
                // The source rectangle has the same size as the destination, so pixels are copied
                // without scaling. Parts of the source rectangle that lie outside the image leave
                // the target's default fill.
                g.DrawImage(image, new Rectangle(0, 0, targetW, targetH), targetX, targetY, targetW, targetH, GraphicsUnit.Pixel);

                target.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
            }

            // If drawing or saving failed, the swallowed exception leaves whatever ms holds, and
            // that buffer is returned anyway.
            return ms.GetBuffer(); // this is your returned image
        }
    }
}
