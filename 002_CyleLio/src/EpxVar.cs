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
        for (int i = 0; i < HttpContext.Current.Session.Count; i++)
        {
            HttpContext.Current.Session[HttpContext.Current.Session.Keys[i]] = HttpContext.Current.Session[HttpContext.Current.Session.Keys[i]];
        }
        return strReturn;
    }

}
