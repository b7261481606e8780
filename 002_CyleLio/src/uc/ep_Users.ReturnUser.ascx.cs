/*
 * Declares ReturnUser, a field-only result nested in ep_Users that the getBlogUser AJAX method
 * returns; only username is set there, and emailid is cleared on failure.
 */
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web.Configuration;
using System.Security.Cryptography;
using Telerik.Web.UI;
using CyleLio;

namespace CyleLio.uc
{
	public partial class ep_Users : System.Web.UI.UserControl
	{


/// <summary>
/// Fields that getBlogUser does not assign stay null in the returned object.
/// </summary>
public class ReturnUser {

public string pid;

public string userid;
public string emailid;
public string username;
public string usermobile;
public string userfirstname;
public string userlastname;
public string useractive;
public string useradmin;
public string userstorage;

}

	}
}
