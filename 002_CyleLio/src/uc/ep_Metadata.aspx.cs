/*
 * Shows and saves the metadata for the item named by query parameter P. On first load it fills the
 * boxes from getMetaData, puts P into FK, and hides the save button unless the session user
 * created the record. Saving reads the boxes back, passes them to setMetadata and writes the
 * returned key into PK. Both handlers stop early when the session has no perm entry.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CyleLio.uc
{
    public partial class ep_Metadata : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
         // Filling only on the first request keeps the user's edits from being overwritten on the
         // postback that saves them.
         if (!IsPostBack){
            EpxDB epDB = new EpxDB();

           if (Session["perm"] == null)
            return;

            EpxDB.metaData md = (EpxDB.metaData)epDB.getMetaData(Request.QueryString["P"].ToString());
            DESCRIPTION.Text = md.DESCRIPTION;
            PK.Text = md.PK;
            FK.Text = Request.QueryString["P"].ToString();
            COMMENT.Text = md.COMMENT;
     
           TAGS.Text = md.TAGS;
           CREATED_BY.Text = md.CREATED_BY;
           CREATED_DATE.Text = md.CREATED_DATE;

           if (md.CREATED_BY != Session["user"].ToString())
            Button5.Visible=false;
          }
        }

        protected void Button5_Click(object sender, EventArgs e)
        {
         
          try{
            String descr = DESCRIPTION.Text;
            String pk = PK.Text;
            String fk = FK.Text;
            String comment = COMMENT.Text;
            String tags = TAGS.Text;
     
            descr = descr.Replace("%","%25");
            comment = comment.Replace("&","%26");
            tags = tags.Replace("&","%26");

            if (HttpContext.Current.Session["perm"] == null)
              return;

            EpxDB epDB = new EpxDB();
            pk = epDB.setMetadata(pk, fk, descr, comment, tags);
            // setMetadata reports failure with this exact string, and any other return value is
            // stored in PK so later saves from this page use that key.
            if (pk != "ERR: setMetadata ") {
              PK.Text = pk;
              Label1.Text = "Metadata gespeichert!";
            } else {
              Label1.Text = "Fehler!";
            }
          } catch (Exception){
          }
        }
    }
}
