/*
 * AJAX-callable members of ep_Users that read and remove group records through EpxDB and answer
 * with plain strings or a ReturnUser. createSubGroup, createGroup and deleteContact first resolve
 * a username to its row and use that row's _id as the ep__childof filter, so their group queries
 * reach only rows owned by that user. Query text is built by concatenation, and string values
 * first pass through sqlValue. Callers get the getData reply text, an empty string when a lookup
 * finds no data set, "ok" from a finished deletion, or "err" after an exception or an error reply.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using BelterelWebAPI;

namespace CyleLio.uc
{
    public partial class ep_Users : System.Web.UI.UserControl
    {
        [AjaxPro.AjaxMethod]
        public string createSubGroup(string kateri_n, string username, string formid)
        {
            try
            {
                // When ep.exp returns true for formid and the ru_add_grpsub setting, the lookup
                // below runs for cfg.globals.epxmaster in place of the caller's username.
                if (ep.exp(formid, BelterelWebAPI.cfg.epx.ru_add_grpsub))
                {
                    username = cfg.globals.epxmaster;
                }
                System.Data.DataSet dstep;
                EpxDB epx = new EpxDB();
                // The first row's _id becomes the ep__childof filter; if the data set has no rows,
                // Rows[0] throws and the catch returns "err".
                dstep = epx.getData(cfg.epx.ru_epxmaster, "", "ep_username='" + sqlValue(username) + "'", "").retData; // get user's id

                string xml = "";
                // A null data set means no owner row, so an empty string is returned without
                // querying groups.
                if (dstep != null)
                {
                    xml = epx.getData(cfg.epx.ru_grpsub, "_id='" + sqlValue(kateri_n) + "' and ep__childof=" + dstep.Tables[0].Rows[0]["_id"].ToString() + " AND EP_DELETED = 'FALSE'", "").retMsg;
                }
                return xml;
            }
            catch (Exception ex)
            {
                return "err";
            }
        }

        [AjaxPro.AjaxMethod]
        public string createGroup(string kateri_n, string username, string formid)
        {
            try
            {
                // Same substitution as in createSubGroup, keyed on ru_grp_save.
                if (ep.exp(formid, BelterelWebAPI.cfg.epx.ru_grp_save))
                {
                    username = cfg.globals.epxmaster;
                }
                System.Data.DataSet dstep;
                EpxDB epx = new EpxDB();
                dstep = epx.getData(cfg.epx.ru_epxmaster, "", "ep_username='" + sqlValue(username) + "'", "").retData; // get user's id

                string xml = "";
                if (dstep != null)
                {
                    // Unlike createSubGroup, no kateri_n filter is added: the call gets only the
                    // owner and not-deleted conditions.
                    xml = epx.getData(cfg.epx.sp_grp_save, "ep__childof=" + dstep.Tables[0].Rows[0]["_id"].ToString() + " AND EP_DELETED = 'FALSE'", "").retMsg;
                }
                return xml;
            }
            catch (Exception ex)
            {
                return "err";
            }
        }

        [AjaxPro.AjaxMethod]
        public string setPermission(string folder, string user)
        {
            try
            {
                EpxDB epx = new EpxDB();
                // No owner lookup precedes this call; the reply message is returned as is.
                string xml = epx.getData(cfg.epx.sp_grp_perm, "ep_folder='" + sqlValue(folder) + "' AND ep_user='" + sqlValue(user) + "'").retMsg;

                return xml;
            }
            catch (Exception ex)
            {
                return "err";
            }
        }

        [AjaxPro.AjaxMethod]
        public ReturnUser getBlogUser(string kateri)
        {
            ReturnUser ret;
            System.Data.DataSet dst;
            string blogName = kateri;

            // username starts empty, so an empty name tells the caller that no blog or owner was
            // found.
            ret = new ReturnUser();
            ret.username = "";

            try
            {
                EpxDB epx = new EpxDB();
                dst = epx.getData(cfg.contact, cfg.contact, "ep_blogname = '" + sqlValue(blogName) + "'", "").retData; // get blog's owner
                if (dst == null)
                {
                    return ret;
                }
                // The blog row's ep__childof holds the owner's _id, which the second query uses to
                // fetch the owner's name.
                string ownerId = dst.Tables[0].Rows[0]["ep__childof"].ToString();

                dst = epx.getData(cfg.contact, cfg.contact, "_id = '" + sqlValue(ownerId) + "'", "").retData; // get user's name
                if (dst == null)
                {
                    return ret;
                }
                ret.username = dst.Tables[0].Rows[0]["name"].ToString();
                return ret;
            }
            catch (Exception ex)
            {
                // emailid is never filled on success; it is only cleared here.
                ret.emailid = "";
                ret.username = "";
                return ret;
            }
        }

        [AjaxPro.AjaxMethod]
        public string deleteContact(string kateri, string kaj, string kdo, string formid)
        {
            System.Data.DataSet dstep;
            EpxDB epx = new EpxDB();
            string xml = "";
            string recordId = "";

            if (ep.exp(formid, BelterelWebAPI.cfg.epx.ie_delete))
            {
                kdo = cfg.globals.epxmaster;
            }

            string userId = HttpContext.Current.Session["username"].ToString();
            // kdo must equal the session username; when ep.exp substituted epxmaster above, this
            // passes only for a session signed in under that master name.
            if (kdo != userId)
            {// deletions run only as the signed-in user
                return "";
            }
            // The name is resolved to its _id, which then replaces the name in userId for the
            // ownership filters below.
            System.Data.DataSet dsUser = epx.getData(cfg.epx.ru_epxmaster, "", "ep_username='" + sqlValue(kdo) + "'", "").retData; // get user's id
            userId = dsUser.Tables[0].Rows[0]["_id"].ToString();

            // The GRPsub row must belong to this user; a null data set ends the call with an empty
            // string.
            dstep = epx.getData(cfg.epx.common, "GRPsub", "_id = '" + sqlValue(kateri) + "' AND ep__childof = " + userId + "", "").retData;
            if (dstep == null)
            {
                return "";
            }
            recordId = dstep.Tables[0].Rows[0]["_id"].ToString();

            try
            {
                // This call carries the session username as EP_DELETEDBY for the record; an error
                // reply or an exception returns "err" before any deletion.
                xml = epx.getData(cfg.epx.common, "GRPsub", "_id = " + recordId + " AND EP_DELETEDBY = '" + sqlValue(HttpContext.Current.Session["username"].ToString()) + "'", "").retMsg;
                if (ep.exp(xml, "err"))
                {
                    return "err";
                }
            }
            catch (Exception ex)
            {
                return "err";
            }

            // The record is read again under the same ownership filter; with no rows the method
            // returns "" and deletes nothing.
            dstep = epx.getData(cfg.epx.common, "GRPsub", "_id = " + recordId + " AND ep__childof = " + userId + "", "").retData;
            if (dstep.Tables[0].Rows.Count <= 0)
            {
                return "";
            }

            xml = epx.getData(cfg.epx.ie_delete, "GRPsub", "_id = '" + sqlValue(kateri) + "'").retMsg;
            if (ep.exp(xml, "err"))
            {
                return "err";
            }

            // For the master account a second row is also deleted, the one whose _id is column 1
            // of the re-read record; that call's reply is not checked.
            if (ep.exp(kdo, cfg.globals.epxmaster))
            {
                xml = epx.getData(cfg.epx.ie_delete, "GRPsub", "_id = '" + sqlValue(dstep.Tables[0].Rows[0][1].ToString()) + "'").retMsg;
            }
            return "ok";
        }

        private string randomCode()
        {
            int teLength = 10;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            byte[] buffer = new byte[4];
            char ch;
            using (System.Security.Cryptography.RandomNumberGenerator rnd = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                for (int i = 0; i < teLength; i++)
                {
                    rnd.GetBytes(buffer);
                    // Four random bytes give a uint; dividing by 2^32 maps it into [0, 1), and
                    // times 26 plus 65 gives 65..90, the codes of 'A'..'Z'. For example 2147483648
                    // gives 0.5, then 13 + 65 = 78, which is 'N'.
                    ch = System.Convert.ToChar(System.Convert.ToInt32(System.Math.Floor(26 * (BitConverter.ToUInt32(buffer, 0) / 4294967296.0) + 65)));
                    builder.Append(ch);
                }
            }
            System.Threading.Thread.Sleep(200);

            return builder.ToString();
        }

        private static string sqlValue(string value)
        {
            // Each single quote is doubled so the value stays inside a quoted SQL literal, e.g.
            // it's becomes it''s; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

    }

}
