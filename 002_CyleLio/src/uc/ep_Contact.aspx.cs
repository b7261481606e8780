/*
 * An ASP.NET Web Forms contact form page, registered with AjaxPro under the client namespace
 * "ep_Contacts". Page_Load shows or hides extra rows according to the "mode" query value. On a
 * first load it refills the fields from the session keys ep_cont_frmusr1 through ep_cont_frmusr9,
 * then clears them so the refill happens only once. Button2_Click clears the same keys and resets
 * every control to its default. RndPassword builds a six-letter lowercase string from a
 * cryptographic random source.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using AjaxPro;
using System.Threading;

namespace CyleLio.uc
{
    /// <summary>
    /// Protected fields are bound by id to the controls declared in the page markup.
    /// </summary>
    [AjaxPro.AjaxNamespace("ep_Contacts")]
    public class ep_Contact : System.Web.UI.Page 
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HtmlGenericControl formuser;
        protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected HtmlTableRow tr_fname;
        protected TextBox FRMUSR5;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected HtmlTableRow tr_lname;
        protected TextBox FRMUSR6;
        protected HtmlTableCell td_name;
        protected TextBox FRMUSR1;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected TextBox FRMUSR2;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected HtmlTableRow tr_type;
        protected RadioButtonList FRMUSR7;
        protected HtmlTableRow tr_status;
        protected CheckBox FRMUSR8;
        protected HtmlTableRow tr_space;
        protected Telerik.Web.UI.RadNumericTextBox FRMUSR9;
        protected HtmlTableRow tr_mobile;
        protected TextBox FRMUSR4;
        protected Button Button1;
        protected Button Button2;
        protected Label Label1;
        protected TextBox FRMUSR3;

        protected void Page_Load(object sender, EventArgs e) 
        {
            Utility.RegisterTypeForAjax(typeof(ep_Contact));

            // Both "mode2" and "mode3" show the extended rows and relabel td_name to "Last name".
            // Any other value, including a missing one, hides those rows and shows "First name".
            // This runs on postbacks too.
            if ((Request.QueryString["mode"] == "mode2") || (Request.QueryString["mode"] == "mode3"))
            {
                tr_fname.Visible = true;
                tr_lname.Visible = true;
                tr_type.Visible = true;
                tr_space.Visible = true;
                tr_mobile.Visible = true;
                td_name.InnerText = "Last name";
            }
            else
            {
                tr_fname.Visible = false;
                tr_lname.Visible = false;
                tr_type.Visible = false;
                tr_space.Visible = false;
                tr_mobile.Visible = false;
                td_name.InnerText = "First name";
            }

            // Prefill depends only on key 1 being present. Keys 2–6 and 9 are converted with
            // ToString and no check, so they are expected to be set together with key 1.
            if (!IsPostBack && (Session["ep_cont_frmusr1"] != null))
            {
                FRMUSR1.Text = Session["ep_cont_frmusr1"].ToString();
                FRMUSR2.Text = Session["ep_cont_frmusr2"].ToString();
                FRMUSR3.Text = Session["ep_cont_frmusr3"].ToString();
                FRMUSR4.Text = Session["ep_cont_frmusr4"].ToString();
                FRMUSR5.Text = Session["ep_cont_frmusr5"].ToString();
                FRMUSR6.Text = Session["ep_cont_frmusr6"].ToString();

                // A non-numeric or out-of-range stored index is swallowed, which leaves the list's
                // current selection.
                try { FRMUSR7.SelectedIndex = Convert.ToInt32(Session["ep_cont_frmusr7"].ToString()); }
                catch (Exception) { }

                try
                {
                    // The stored flag may be "1"/"0" or "True"/"False". For example, "1" becomes
                    // "True", so Checked is true. Any other text fails in Convert.ToBoolean and is
                    // ignored.
                    string frmu8 = Session["ep_cont_frmusr8"].ToString();
                    if (frmu8 == "1")
                    {
                        frmu8 = "True";
                    }
                    if (frmu8 == "0")
                    {
                        frmu8 = "False";
                    }
                    FRMUSR8.Checked = Convert.ToBoolean(frmu8);
                }
                catch (Exception) { }

                FRMUSR9.Text = Session["ep_cont_frmusr9"].ToString();

                // In the extended modes a refilled FRMUSR1 is locked against editing.
                if ((Request.QueryString["mode"] == "mode2") || (Request.QueryString["mode"] == "mode3"))
                {
                    FRMUSR1.Enabled = false;
                }

                // Clearing the keys makes the refill one-shot, so a later fresh load shows an
                // empty form.
                Session["ep_cont_frmusr1"] = null;
                Session["ep_cont_frmusr2"] = null;
                Session["ep_cont_frmusr3"] = null;
                Session["ep_cont_frmusr4"] = null;
                Session["ep_cont_frmusr5"] = null;
                Session["ep_cont_frmusr6"] = null;
                Session["ep_cont_frmusr7"] = null;
                Session["ep_cont_frmusr8"] = null;
                Session["ep_cont_frmusr9"] = null;
            }
        }

        /// <summary>
        /// Returns six lowercase letters a–z, each drawn independently with equal weight.
        /// </summary>
        private string RndPassword()
        {
            int nrOfChars = 6;
            int i;
            char nextChar;
            byte[] randomBytes = new byte[4];
            StringBuilder password = new StringBuilder();
            using (RandomNumberGenerator ozRandom = RandomNumberGenerator.Create())
            {
                for (i = 0; i < nrOfChars; i++)
                {
                    ozRandom.GetBytes(randomBytes);
                    // Dividing the unsigned 32-bit value by 2^32 gives a sample in [0, 1).
                    double sample = BitConverter.ToUInt32(randomBytes, 0) / 4294967296.0;
                    // Floor of 26*sample+65 lies in 65–90, the codes 'A' through 'Z'. For example,
                    // sample 0.5 gives 78, which is 'N' and becomes 'n' after ToLower.
                    nextChar = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * sample + 65)));
                    password.Append(nextChar);
                }
            }

            // Blocks the request thread for 200 ms before returning.
            System.Threading.Thread.Sleep(200);

            return password.ToString().ToLower();
        }


        /// <summary>
        /// Clears the session keys so that a reload will not refill the form. It re-enables FRMUSR1
        /// and restores the defaults: first radio option, checkbox ticked, empty text boxes and an
        /// empty message label.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e) 
        {
            Session["ep_cont_frmusr1"] = null;
            Session["ep_cont_frmusr2"] = null;
            Session["ep_cont_frmusr3"] = null;
            Session["ep_cont_frmusr4"] = null;
            Session["ep_cont_frmusr5"] = null;
            Session["ep_cont_frmusr6"] = null;
            Session["ep_cont_frmusr7"] = null;
            Session["ep_cont_frmusr8"] = null;
            Session["ep_cont_frmusr9"] = null;
            FRMUSR1.Enabled = true;
            FRMUSR7.SelectedIndex = 0;
            FRMUSR8.Checked = true;
            FRMUSR5.Text = "";
            FRMUSR6.Text = "";
            FRMUSR1.Text = "";
            FRMUSR2.Text = "";
            FRMUSR3.Text = "";
            FRMUSR4.Text = "";
            FRMUSR9.Text = "";
            Label1.Text = "";
        }
    }
}
