/*
 * Server methods, called from the browser through AjaxPro, that act on the user's tree items in
 * the podatki and podatkitemp tables. They toggle an item's private flag, deactivate or delete
 * items and folders, clear the can, and copy items. Direct queries run on the configured
 * connection string, or on the session's one when isEnterprise() is true. The acting user comes
 * from decrypting the kdo cookie with two session-held keys, so that cookie and those session
 * entries must exist before a call. The delete methods chain their checks through goto labels, and
 * every method reports its outcome as a string the client reads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;

using FirebirdSql.Data.FirebirdClient;

using System.Net.Mail;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using AjaxPro;

namespace CyleLio.uc {
    [AjaxNamespace("ep_Tree")]
    public partial class ep_Tree : System.Web.UI.UserControl
    {
        /// <summary>
        /// Flips the private flag of one item the user owns and returns "Public" or "Private". If
        /// the first read of the owned row yields "1", the row is set to 0 at once. Otherwise the
        /// item must have a non-empty koren, and preistecitudi must hold a row of the same user
        /// whose shramba is that koren; only then is the flag re-read and toggled. Any failed check
        /// returns acDef.SESSIONepxError.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string makePrivatePublic(string kateri)
        {
            string cmdResult = "";
            // Cookie, session and query work all sit inside this try, so a missing kdo cookie or
            // session key ends in acDef.SESSIONepxError instead of an exception reaching the
            // client.
            try
            {


                EpxDB db = new EpxDB();

                string status;

                string dbConn = ConfigMy.connectionStringConfig;
                if (isEnterprise())
                {
                    dbConn = Session[acDef.SESSIONDBConn].ToString();
                }

                // An id of "2" is treated as no id, so the lookups below run with an empty id.
                if (kateri == "2") kateri = "";

                // kdo must equal the decrypted cookie, so rows of other users never match. Only a
                // retMsg of exactly "1" takes the make-public branch; null, empty or any other
                // value goes on to the folder checks.
                status = db.querySql(dbConn, "select private, kdo from podatki where id=@id and kdo=@kdo",
                    "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                    "id", kateri).retMsg;
                if (status != null && status.Equals("1"))
                {
                    
                    db.querySql(dbConn, "update podatki set private=0 where id=@id ",
                        "id", kateri);
                    cmdResult = "Public";
                }
                else
                {
                    // Reloads the same owned row as a DataSet to read its koren column. A null
                    // DataSet or zero rows means there is no owned row, and the error string is
                    // returned.
                    DataSet ds = db.querySql(dbConn, "select koren, kdo from podatki where id=@id and kdo=@kdo",
                        "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                        "id", kateri).retData;
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        string ridIspVol = ds.Tables[0].Rows[0]["koren"].ToString();
                        if (ridIspVol != null && !"".Equals(ridIspVol))
                        {
                            // The toggle is allowed only when preistecitudi holds a row whose
                            // shramba equals this koren and which belongs to the same user;
                            // otherwise the error string is returned.
                            DataSet ispVol = db.querySql(dbConn, "select * from preistecitudi where shramba=@shramba and kdo_v_shrambi=@kdo_v_shrambi",
                                "kdo_v_shrambi", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                                "shramba", ridIspVol).retData;
                            if (ispVol != null && ispVol.Tables[0].Rows.Count > 0)
                            {
                                string status2st;
                                // Repeats the opening read of private; the row becomes private
                                // unless this read returns "1".
                                status2st = db.querySql(dbConn, "select private, kdo from podatki where id=@id and kdo=@kdo",
                                    "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                                    "id", kateri).retMsg;
                                if (status2st != null && status2st.Equals("1"))
                                {
                                    db.querySql(dbConn, "update podatki set private=0 where id=@id ",
                                        "id", kateri);
                                    cmdResult = "Public";
                                }
                                else
                                {
                                    db.querySql(dbConn, "update podatki set private=1 where id=@id ",
                                        "id", kateri);
                                    cmdResult = "Private";
                                }
                            }
                            else
                            {
                                cmdResult = acDef.SESSIONepxError;
                            }
                        }
                        else
                        {
                            cmdResult = acDef.SESSIONepxError;
                        }
                    }
                    else
                    {
                        cmdResult = acDef.SESSIONepxError;
                    }
                }
            }
            catch (Exception ex2) { cmdResult = acDef.SESSIONepxError; }
            return cmdResult;
        }

        /// <summary>
        /// Deactivates one tree item and returns "OK" or a refusal text. For a non-empty id, naziv
        /// must contain no dot, and the owned-row lookup must succeed before the lock and document
        /// checks run; the document-limit check only decides how that lookup is tested. An empty id
        /// uses a freshly generated GUID instead. Surviving paths set aktiven=0 on every row
        /// sharing the item's pformid and may send a notification email. No try guards this method,
        /// so exceptions reach the AJAX caller.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string deleteObject(string kateri, string naziv)
        {

            EpxDB db = new EpxDB();

            string status;

            string cmdResult = "";

            string idID = "";

            string dbConn = ConfigMy.connectionStringConfig;
            if (isEnterprise())
            {
                dbConn = Session[acDef.SESSIONDBConn].ToString();
            }


            if (kateri == "2") kateri = "";

            // With no id, a new GUID from acMisc.konst.provider is looked up in podatki instead,
            // and it becomes the id for the steps after the MakePublic and MakeDeleteText labels.
            if (kateri == null || "".Equals(kateri))
            {
                idID = acMisc.konst.provider.GetGuid(ConfigMy.connectionStringConfig).ToString();

                status = db.querySql(dbConn, "select private, kdo from podatki where id=@id",
                    "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                    "id", idID).retMsg;
                // A retMsg of "1" jumps straight to deactivation, and any other non-empty value
                // answers "Not yours!". Null or empty continues to the goto that skips ahead to
                // MakeDeleteText.
                if (status != null && status.Equals("1"))
                {
                    goto MakePublic;
                }
                if (!"".Equals(status) && status != null) { cmdResult = "Not yours!"; goto MakeExit; }
            }
            else
            {
                bool DoDelete = false;
                bool allowByDocLimit = false;

                // Only a naziv without a dot can go on. For example, "Reports" passes, while
                // "plan.pdf" sets status "2" and ends with the non-empty folder message. A null
                // naziv throws here.
                if (naziv.IndexOf(".") < 0) DoDelete = true;

                ///preverjanja opravljena

                if (DoDelete)
                {
                    // The decrypted user is matched against both idt and isp in izvajalci, and
                    // acMisc.GetBool decides whether restrict_documents is on. When it is off, the
                    // limit allows the delete at once.
                    status = db.querySql(dbConn, "select restrict_documents from izvajalci where (idt=@idt) or (isp=@isp)",
                        "idt", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                        "isp", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString())).retMsg;
                    if (acMisc.GetBool(status))
                    {
                        status = db.querySql(dbConn, "select count(*) from podatki where stevci_docs=1 and kdo=@kdo",
                            "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString())).retMsg;
                        if (!"".Equals(status) && status != null)
                        {
                            // A non-numeric count makes Convert.ToInt32 throw out of the method.
                            int yourCount = Convert.ToInt32(status);
                            // Bounds are inclusive: a count of 0 never allows, a count equal to
                            // acDef.DocLimit still allows, and one above it does not.
                            if (yourCount <= acDef.DocLimit && yourCount > 0)
                            {
                                allowByDocLimit = true;
                            }
                        }
                    }
                    else
                    {
                        allowByDocLimit = true;
                    }
                }
                else
                {
                    // Marks the dotted-name case so the block below is skipped and the method ends
                    // with the non-empty folder message.
                    status = "2";
                }

                if (!"2".Equals(status))
                {
                    if (!allowByDocLimit)
                    {
                        // Without the limit allowance, a non-empty retMsg from the owned-row
                        // lookup is required to reach ShekIsp. Otherwise the method ends with the
                        // non-empty folder message.
                        status = db.querySql(dbConn, "select koren, kdo from podatki where id=@id and kdo=@kdo",
                      "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                        "id", kateri).retMsg;
                        if (!"".Equals(status) && status != null)
                        {
                            goto ShekIsp;
                        }
                    }
                    else
                    {
                        // With the allowance, a non-null retData is enough to go on. retMsg is
                        // still kept in status because ShekIsp uses it as the shramba to check.
                        EpxDB.getData koren = db.querySql(dbConn, "select koren, kdo from podatki where id=@id and kdo=@kdo",
                      "kdo", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                        "id", kateri);
                        status = koren.retMsg;
                        if (koren.retData != null) goto ShekIsp;
                    }
                }
                // Reached whenever neither lookup jumps to ShekIsp, including the dotted-name
                // case.
                cmdResult = "Not possible to delete non-empty folder! 1";
                goto MakeExit;
            }

            //naklad je lažji, ker nimam pformid, ki jih imam pri delete text
            goto MakeDeleteText;

        // Reached only by the gotos above. The owned-row retMsg becomes the shramba value. defDoc
        // with "1669" must return an empty retMsg, or its text is appended to the refusal.
        ShekIsp:

            string ispVol = status;
            status = defDoc(dbConn, kateri, "1669").retMsg;
            if (!"".Equals(status) && status != null) { cmdResult = "Not posible to delete folder with document! " + status; goto MakeExit; }



            // Any preistecitudi row for that shramba owned by the user marks the folder locked and
            // stops the delete.
            status = db.querySql(dbConn, "select * from preistecitudi where shramba=@shramba and kdo_v_shrambi=@kdo_v_shrambi",
                        "kdo_v_shrambi", userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString()),
                        "shramba", ispVol).retMsg;
            if (!"".Equals(status) && status != null)
            {
                cmdResult = "Not posible to delete locked folder! 1";
                goto MakeExit;
            }

        // Reached by the jump for a retMsg of "1" or by falling through the ShekIsp checks. If a
        // GUID was generated, it replaces the id here.
        MakePublic:

            if (idID != null && !"".Equals(idID)) kateri = idID;

            // Finds the item's pformid in podatki, falling back to podatkitemp. If neither table
            // holds the id, the method ends with "Not posible to delete folder! 2".
            status = db.querySql(dbConn, "select pformid from podatki where id=@id",
                "id", kateri).retMsg;


            bool doDelen = false;

            if ("".Equals(status) || status == null)
            {
                //é probermo mogoéi temp
                status = db.querySql(dbConn, "select pformid from podatkitemp where id=@id",
                "id", kateri).retMsg;

                if ("".Equals(status) || status == null)
                {
                    cmdResult = "Not posible to delete folder! 2";
                    goto MakeExit;
                }
                else
                {
                    doDelen = true;
                }

            }
            // aktiven=0 is set on every row with that pformid in the table where it was found, so
            // rows are deactivated rather than removed.
            if (!doDelen)
            {
                status = db.querySql(dbConn, "update podatki set aktiven=0 where pformid=@pformid",
             "pformid", status).retMsg;
            }
            else
            {
                status = db.querySql(dbConn, "update podatkitemp set aktiven=0 where pformid=@pformid",
             "pformid", status).retMsg;
            }

            // No jump follows, so execution falls into MakeDeleteText, and the lookup and
            // deactivation run again for the same id before the email step.
            cmdResult = "OK";

        // Entry point for the empty-id path whose lookup returned nothing, and for the
        // fall-through from above.
        MakeDeleteText:

            if (idID != null && !"".Equals(idID)) kateri = idID;

            // preistecitudi rows that have this id as shramba are deleted before the document
            // check. A non-empty retMsg from this delete is reported as a locked folder.
            status = db.querySql(dbConn, "delete from preistecitudi where shramba=@shramba",
                        "shramba", kateri).retMsg;
            if (!"".Equals(status) && status != null) { cmdResult = "Not posible to delete locked folder! 2"; goto MakeExit; }

            // The second defDoc check also covers the empty-id path, which skipped ShekIsp.
            status = defDoc(dbConn, kateri, "1669").retMsg;
            if (!"".Equals(status) && status != null) { cmdResult = "Not posible to delete folder with document! " + status; goto MakeExit; }

            status = db.querySql(dbConn, "select pformid from podatki where id=@id",
                "id", kateri).retMsg;

            bool doDelen2 = false;

            if ("".Equals(status) || status == null)
            {
                //é probermo mogoéi temp
                status = db.querySql(dbConn, "select pformid from podatkitemp where id=@id",
                "id", kateri).retMsg;

                if ("".Equals(status) || status == null)
                {
                    cmdResult = "Not posible to delete folder! 2";
                    goto MakeExit;
                }
                else
                {
                    doDelen2 = true;
                }

            }

            if (!doDelen2)
            {
                status = db.querySql(dbConn, "update podatki set aktiven=0 where pformid=@pformid",
             "pformid", status).retMsg;
            }
            else
            {
                status = db.querySql(dbConn, "update podatkitemp set aktiven=0 where pformid=@pformid",
             "pformid", status).retMsg;
            }

            // cmdResult stays "OK" through the email step, but an exception there still escapes
            // the method.
            cmdResult = "OK";

            //koda za emailObvestilo
            if (kateri != null && !"".Equals(kateri))
            {
                // The notification runs only when getPForm returns a pformid for the id and
                // EmailCheck.CallEmail() approves the "deleteObject" event for it.
                string PFormIDC = getPForm(kateri);
                if (PFormIDC != null && !"".Equals(PFormIDC))
                {
                    EmailCheck eC = new EmailCheck("deleteObject", PFormIDC);
                    if (eC.CallEmail())
                    {
                        eC.emailSubject = "Clave: New private folder";
                        eC.emailMsg = "Dear user, delete object: " + Request.Cookies["ime"].Value;
                        eC.contentInfo = "DeleteObject";
                        eC.eventKey = "DeleteFolder";
                        // Unlike the queries above, this call passes the raw kdo cookie together
                        // with both session keys rather than the decrypted user.
                        eC.makeMyEmailNotification(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString(), dbConn, kateri, "None", "1669", this.Page, "");
                    }
                }

            }


        // Every path returns through here, and the gotos above arrive with their refusal text
        // already in cmdResult.
        MakeExit:

            return cmdResult;
        }

        /// <summary>
        /// Deletes a folder's rows and returns "1" or a refusal text. The user argument is replaced
        /// by the decrypted cookie. With no id, it deletes the user's podatki rows for formid. With
        /// an id, it refuses when any podatki row has that id as koren or preistecitudi holds it as
        /// shramba; otherwise it deletes the user's podatkitemp rows for formid and vsehperm rows
        /// for the id. cmdResult stays "1" whatever the deletes report.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string deleteFolder(string kateri, string user, string formid)
        {

            EpxDB db = new EpxDB();
            string status;
            string cmdResult = "1";
            string ispVol = null;
            user = userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString());
            string dbConn = ConfigMy.connectionStringConfig;
            if (isEnterprise())
            {
                dbConn = Session[acDef.SESSIONDBConn].ToString();
            }


            if (kateri == "2") kateri = "";

            if (kateri == null || "".Equals(kateri))
            {
                status = db.querySql(dbConn, "select private,kdo,podatki.id from podatki,podatkitemp where podatki.pformid=@pformid and podatkitemp.kdo=@kdo",
                    "kdo", user, //kdo shranjen ni v string formatu, ker je to cookie ki ni RSA encoded še
                    "pformid", formid).retMsg;
                // The empty-id path jumps past the checks with ispVol still null, which selects
                // the podatki delete under MakePublic.
                goto MakePublic;
            }
            else
            {
                // Any podatki row naming this id as koren means the folder still has children.
                status = db.querySql(dbConn, "select * from podatki where koren=@koren",
                    "koren", kateri).retMsg;
                if (!"".Equals(status) && status != null)
                {
                    cmdResult = "Not possible to delete non-empty folder! 3";
                    goto MakeExit;
                }
                goto ShekIsp;
            }

        // ispVol is set only on this path, so its null test under MakePublic tells the two entry
        // paths apart.
        ShekIsp:
            ispVol = kateri;

            status = db.querySql(dbConn, "select * from preistecitudi where shramba=@shramba",
                        "shramba", ispVol).retMsg;
            if (!"".Equals(status) && status != null)
            {
                cmdResult = "Not posible to delete locked folder! 1";
                goto MakeExit;
            }

        MakePublic:

            if (ispVol != null)
            {
                // Both deletes are limited to the decrypted user through kdo.
                status = db.querySql(dbConn, "delete from podatkitemp where pformid=@pformid and kdo=@kdo",
                    "kdo", user, //kdo shranjen ni v string formatu, ker je to cookie ki ni RSA encoded še
                    "pformid", formid).retMsg;

                status = db.querySql(dbConn, "delete from vsehperm where shramba=@shramba and kdo=@kdo",
                    "shramba", ispVol,
                    "kdo", user).retMsg;//kdo shranjen ni v string formatu, ker je to cookie ki ni RSA encoded še
                goto MakeExit;
            }
            else
            {
                status = db.querySql(dbConn, "delete from podatki where podatki.pformid=@pformid and podatki.kdo=@kdo",
                    "kdo", user, //kdo shranjen ni v string formatu, ker je to cookie ki ni RSA encoded še
                    "pformid", formid).retMsg;
                goto MakeExit;
            }

        MakeExit:

            return cmdResult;
        }

        /// <summary>
        /// Clears items of the user's podatkitemp from both podatki and podatkitemp by pformid.
        /// Only retMsg, a single string, is used from the query, so each call deletes the rows for
        /// one pformid. It returns "Nothing in can!" when the query yields nothing.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string emptyCan(string kateri, string user, string formid)
        {

            EpxDB db = new EpxDB();
            string status;
            string cmdResult = "1";
            int limitItems = 100;
            user = userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString());
            string dbConn = ConfigMy.connectionStringConfig;
            if (isEnterprise())
            {
                dbConn = Session[acDef.SESSIONDBConn].ToString();

            }
            // Firebird FIRST/SKIP syntax: one row of the user is left out, and up to limitItems
            // rows follow it. limitItems is spliced into the text as a number.
            status = db.querySql(dbConn, "select FIRST " + limitItems + " SKIP 1 pformid from podatkitemp where podatkitemp.kdo=@kdo",
                "kdo", user).retMsg;//preskoéim rootFolder

            if ("".Equals(status) || status == null)
            {
                cmdResult = "Nothing in can!"; goto MakeExit;
            }

            // The result of the podatki delete is ignored; only the podatkitemp delete decides the
            // returned text.
            db.querySql(dbConn, "delete from podatki where pformid=@pformid",
                    "pformid", status);

            status = db.querySql(dbConn, "delete from podatkitemp where pformid=@pformid",
                "pformid", status).retMsg;
            // A retMsg of "1" becomes an empty string, so callers get "" for that outcome and any
            // other retMsg unchanged.
            if ("1".Equals(status)) status = "";
            cmdResult = status;

            MakeExit:
            return cmdResult;
        }

        /// <summary>
        /// Delegates to EpxDB.copyTable with the target, the item and the decrypted user, and
        /// returns its retMsg unchanged. The user argument is overwritten before use.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string copyObject(string kam, string kateri, string user, string formid)
        {

            EpxDB db = new EpxDB();
            string status;
            string cmdResult = "1";

            string dbConn = ConfigMy.connectionStringConfig;
            if (isEnterprise())
            {
                dbConn = Session[acDef.SESSIONDBConn].ToString();
            }

            user = userQuasiRsa.DecryptStringFromBytes_RSA(Request.Cookies["kdo"].Value, Session[acDef.SESSIONkeyPrivat1].ToString(), Session[acDef.SESSIONkeyPrivat2].ToString());
            status = db.copyTable(kam, kateri, user).retMsg;
            cmdResult = status;

            return cmdResult;
        }
    }
}
