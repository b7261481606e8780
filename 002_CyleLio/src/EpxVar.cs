/*
 * Holds shared constant names for tables, fields, session keys, CSS classes and login texts, plus
 * two helpers. IsUrlAvailable probes a site with one HTTP request and reports whether it answered
 * 200 OK. refrSession is exposed to client script through AjaxPro, so browser code can call it as
 * a request that touches the session.
 */
using System;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Data.OleDb;
using AjaxPro;
using System.Web.Caching;

public class EpxVar
{
    public const string USERS_TABLE = "Users";
    public const string ADMINS_TABLE = "Admins";
    public const string USERNAME_FIELD = "UserName";
    public const string PASSWORD_FIELD = "Password";
    public const string USR_PREF1_FIELD = "pref1";
    public const string USR_PREF2_FIELD = "pref2";
    public const string USR_PREF3_FIELD = "pref3";
    public const string ADMIN_UNAME = "admin";
    public const string PUBLIC_UNAME = "guest";
    public const string USER_SESSION_VAR = "username";
    public const string CSS_CLASS = "class";
    public const string ASHOW_CLASS = "ashow";
    public const string AHIDE_CLASS = "ahide";
    public const string LOGIN_BUTTON = "LoginButton";
    public const string LOGIN_HBUTTON = "btnlogin";
    public const string LOGIN_TEXT = "Login";
    public const string LOGOUT_TEXT = "Logout";

    public bool IsUrlAvailable(string url)
    {
        try
        {
            if (url.IndexOf("http://", 0) == -1)
            {
                url = "http://" + url; //Site path to check
            }
            Uri siteUri = new Uri(url);
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(siteUri);
            // GetResponse throws WebException for failed connections and error status codes, which
            // the catch turns into false; other exceptions, such as a malformed URI, reach the
            // caller.
            HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
            //Site is found when response code is 200 (OK)
            using (webResponse)
                if (webResponse.StatusCode == HttpStatusCode.OK)
                    return true;
        }
        //If the server we are querying is down, or doesn't send a
        //response code 200 consider it unavailable.
        catch (WebException)
        {
        }

        return false;
    }

    [AjaxPro.AjaxMethod]
    public string refrSession()
    {
        string strReturn = "";
        // Writes each session value back under its own key; an empty session skips the loop, and
        // the method always returns an empty string.
        for (int i = 0; i < HttpContext.Current.Session.Count; i++)
        {
            HttpContext.Current.Session[HttpContext.Current.Session.Keys[i]] = HttpContext.Current.Session[HttpContext.Current.Session.Keys[i]];
        }
        return strReturn;
    }

}
