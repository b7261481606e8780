using Xunit;

namespace Tests
{
    // Every page of 002 (JOBS.md J2-J23) and a page hosting each user control opens in the running site without a
    // server error (the Browser throws on 5xx; a redirect the code makes is followed). Session values that the larger
    // program would set (gaps-002.md 4.6) are set first through /test/SetSession.aspx.
    public class PagesTests
    {
        [Theory]
        [InlineData("", "/_Default.aspx")]
        [InlineData("", "/Default.aspx")]
        [InlineData("User=admin", "/ep_License.aspx?w=ex")]
        [InlineData("AjaxControlToolkitDemoStyle=SETUP_ACCESS_VALUE", "/setup.aspx")]
        [InlineData("", "/ep_Users1.aspx")]
        [InlineData("", "/ep_Tutorial.aspx")]
        [InlineData("", "/uc/CreateUser.aspx")]
        [InlineData("", "/uc/DZView.aspx")]
        [InlineData("epMail=a@b.c", "/uc/ViewFolder.aspx?url=a@b.c&pik=1")]
        [InlineData("odprt_plan=1&administrator=true&tkadminAdvanced=fw1&tkabsid=x", "/uc/ViewImage.aspx?x=docnum")]
        [InlineData("isLog=a@b.c&crPlayer=p&userType=t", "/uc/ep_ChatR.aspx?invid=1&user=a@b.c")]
        [InlineData("", "/uc/ep_Contact.aspx?mode=mode2")]
        [InlineData("connstring=", "/uc/ep_Doc.aspx?tabName=documents&pk=1")]
        [InlineData("InvitId=someuser", "/uc/ep_Invit.aspx?dId=scene1")]
        [InlineData("perm=1&user=u", "/uc/ep_Metadata.aspx?P=1")]
        [InlineData("", "/uc/ep_Xdoc.aspx?oid=1&invoice=2")]
        [InlineData("", "/uc/System.Web.DynamicData.DynamicControl_AjaxJs.aspx?iddok=1&kam=a&kam_id=1&mode=new")]
        public void PageOpens(string session, string url)
        {
            Browser b = new Browser();
            if (session != "") b.Get("/test/SetSession.aspx?" + session);
            Assert.NotEmpty(b.Get(url));
        }
    }
}
