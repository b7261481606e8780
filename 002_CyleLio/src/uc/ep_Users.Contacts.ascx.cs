/*
 * Contact and group operations called from the browser through AjaxPro. Each passes an operation
 * name and an "@name=value" parameter string to EpxDB.getData or setData. getUser loads one user
 * and keeps its fields in session. setShare and setUser act only when session papir-user is set.
 * That session value also identifies the caller in setUser's update, deleteGroup's admin test and
 * dropContact's copy. Failures mostly come back as an empty string or a fixed marker rather than
 * an exception.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace CyleLio.uc
{
    public partial class ep_Users : System.Web.UI.UserControl
    {
        [AjaxPro.AjaxMethod]
        public ReturnUser getUser(string kateri)
        {
            ReturnUser user = new ReturnUser();
            try
            {
                EpxDB storage = new EpxDB();
                // Only the first returned row is read. An empty table makes Rows[0] throw, and the
                // catch returns the object with blank email and username, with other fields left
                // as the constructor set them.
                System.Data.DataSet data = storage.getData("BelterelUsers", "getuser", "@userid=" + sqlValue(kateri) + "", "").retData;
                if (data != null)
                {
                    user.emailid = data.Tables[0].Rows[0]["m_mail"].ToString();
                    user.username = data.Tables[0].Rows[0]["m_username"].ToString();
                    user.usermobile = data.Tables[0].Rows[0]["m_cellphone"].ToString();
                    user.userfirstname = data.Tables[0].Rows[0]["m_firstname"].ToString();
                    user.userlastname = data.Tables[0].Rows[0]["m_lastname"].ToString();
                    user.useractive = data.Tables[0].Rows[0]["m_active"].ToString();
                    user.useradmin = data.Tables[0].Rows[0]["m_admin"].ToString();
                    user.userstorage = data.Tables[0].Rows[0]["m_storage"].ToString();
                    // The id and every loaded field are stored in session under update-* keys.
                    Session["update-userid"] = kateri;
                    Session["update-username"] = user.username;
                    Session["update-mail"] = user.emailid;
                    Session["update-mobile"] = user.usermobile;
                    Session["update-firstname"] = user.userfirstname;
                    Session["update-lastname"] = user.userlastname;
                    Session["update-active"] = user.useractive;
                    Session["update-admin"] = user.useradmin;
                    Session["update-storage"] = user.userstorage;
                }
            }
            catch (Exception ex)
            {
                user.emailid = "";
                user.username = "";
            }
            return user;
        }

        [AjaxPro.AjaxMethod]
        public string setShare(string docid, string userid)
        {
            try
            {
                // Without session papir-user, nothing is called and "" is returned.
                if (Session["papir-user"] != null)
                {
                    string izpis = "";
                    EpxDB storage = new EpxDB();
                    // docid is returned whenever neither call throws, regardless of what either
                    // one reported.
                    izpis = storage.getData("BelterelUsers", "get-shared-rights", "@docid=" + sqlValue(docid) + ", @userid=" + sqlValue(userid) + "").retMsg;
                    izpis = storage.setData("update-shared-rights", "@docid=" + sqlValue(docid) + ", @userid=" + sqlValue(userid) + "", "").retMsg;
                    return docid;
                }
                else
                {
                    return "";
                }
            } catch (Exception ex)
            {
                return "";
            }
        }

        [AjaxPro.AjaxMethod]
        public string setUser(string pid, string username, string usermail)
        {
            try
            {
                if (Session["papir-user"] != null)
                {
                    EpxDB storage = new EpxDB();
                    // A non-empty pid, null included, inserts a user with that id and returns pid.
                    // An empty pid updates the caller's own record, using papir-user as m_id, and
                    // returns the retMsg.
                    if (pid != "")
                    {
                        //Add
                        object data = storage.setData("insert", "@m_username=" + sqlValue(username) + ", @m_mail=" + sqlValue(usermail) + "", "", "@m_id=" + sqlValue(pid) + "").retData;
                        return pid;
                    }
                    else
                    {
                        string izpis = "";
                        izpis = storage.setData("update", "@m_id=" + Session["papir-user"].ToString() + ", @m_username=" + sqlValue(username) + ", @m_mail=" + sqlValue(usermail) + "", "").retMsg;
                        return izpis;
                    }
                } else
                {
                    return "";
                }
            } catch (Exception ex)
            {
                return "";
            }
        }

        [AjaxPro.AjaxMethod]
        public string renameContact(string kateri, string newName)
        {
            try
            {
                EpxDB storage = new EpxDB();
                // Quotes in newName are doubled before it goes into the parameter string. A null
                // newName throws here and yields the fixed error text.
                newName = newName.Replace("'", "''");
                // An empty kateri returns "" without a call. Otherwise "true" is returned once
                // setData completes, whatever it reports.
                if (kateri != "")
                {
                    System.Data.DataSet data = storage.setData("rename", "@newname=" + newName + "", "@userid=" + sqlValue(kateri) + "", "").retData;
                    return "true";
                } else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "Prišlo je do napake";
            }   
        }

        [AjaxPro.AjaxMethod]
        public string deleteGroup(string kateri, string user, string formid)
        {
            string rtrn = "";
            EpxDB storage = new EpxDB();
            string thisUser = "";
            // An answer of "none" gives "empty". A missing papir-user converts to an empty string
            // before the comparison. Only a match runs deleteGroup, whose "ok" maps to "true" and
            // anything else to "internal". No try guards these calls.
            thisUser = storage.getData("BelterelUsers", "getAdminId", "@groupid=" + sqlValue(kateri) + "", "").retMsg;
            if (thisUser == "none")
            {
                rtrn = "empty";
            }
            else if (thisUser != Convert.ToString(Session["papir-user"]))
            {// only the group's admin deletes it
                rtrn = "";
            }
            else
            {
                string shres = storage.getData("BelterelUsers", "deleteGroup", "@groupid=" + sqlValue(kateri) + "").retMsg;
                if (shres == "ok")
                {
                    rtrn = "true";
                }
                else
                {
                    rtrn = "internal";
                }
            }
            return rtrn;
        }

        [AjaxPro.AjaxMethod]
        public string dropContact(string source, string destination, string username, string usermail)
        {
            // getAdmin runs outside the try, so its exceptions reach the caller.
            username = getAdmin(username);
            try
            {
                EpxDB storage = new EpxDB();
                // An empty source returns "". A numeric source such as "42" copies its share to
                // destination and returns "true". A non-numeric one such as "abc" throws in
                // Convert.ToInt32, and the inner catch copies the caller's user entry instead,
                // returning its retMsg. Any exception in copy_share also lands in that catch, and
                // a failure inside it, such as a missing papir-user, returns "REAL_ERROR".
                if (source != "")
                {
                    try
                    {
                        int src = Convert.ToInt32(source);
                        DataSet data = storage.setData("copy_share", "@destination=" + sqlValue(destination) + "", "@source=" + source + "", "").retData;
                        return "true";
                    } catch (Exception ex)
                    {
                        string izpis = storage.setData("copy_user", "@destination=" + sqlValue(destination) + ", @userid=" + Session["papir-user"].ToString() + ", @username=" + sqlValue(username) + ", @usermail=" + sqlValue(usermail) + "", "").retMsg;
                        return izpis;
                    }
                }
            }
            catch (Exception ex)
            {
                return "REAL_ERROR";
            }
            return "";
        }
    }
}
