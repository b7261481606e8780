using System.Configuration;
using System.Net.Mail;
using System.Web.UI;

// The e-mail notification of an event (eventName) on a folder's form (pformId).
public class EmailCheck
{
    public string emailSubject;
    public string emailMsg;
    public string contentInfo;
    public string eventKey;
    private string eventName;
    private string pformId;

    public EmailCheck(string eventName, string pformId)
    {
        this.eventName = eventName;
        this.pformId = pformId;
    }

    public bool CallEmail()
    {
        return eventName != "" && pformId != "";
    }

    // Mails the notification to the user whose id is in the kdo cookie (RSA, key parts key1 and key2), at his PKC.EMAIL.
    public void makeMyEmailNotification(string kdoCookie, string key1, string key2, string dbConn, string kateri, string attachment, string formCode, Page page, string cc)
    {
        string user = userQuasiRsa.DecryptStringFromBytes_RSA(kdoCookie, key1, key2);
        string email = new EpxDB().querySql(dbConn, "SELECT EMAIL FROM PKC WHERE LAST_NAME=@user", "user", user).retMsg;

        if (email == "" || email.StartsWith("ERR: "))
        {
            return;
        }

        MailMessage message = new MailMessage(ConfigurationManager.AppSettings["SMTP.EMAIL.POSTMASTER"], email, emailSubject,
            emailMsg + "<br/>" + contentInfo + " " + eventKey + ": " + kateri + " (" + formCode + ")");
        message.IsBodyHtml = true;
        new SmtpClient().Send(message);
    }
}
