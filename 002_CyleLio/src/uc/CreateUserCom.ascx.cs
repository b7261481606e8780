/*
 * Backs a user sign-up control. When the wizard creates a membership user, the handler adds that
 * user to each configured default role. It then inserts a row into the users table built from the
 * wizard's fields, but only if a count query first returns "0". DefaultRoles turns comma-separated
 * text into the role list the handler reads. OnInit hooks the handler, and Page_Load puts a new
 * GUID into the activation field.
 */
namespace CyleLio.uc
{
	using System;
	using System.Data;
    using System.Collections.Generic;
    using System.Text;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
    using AjaxControlToolkit;
    using Telerik.Security;
	
    public class CreateUserCom : UserControl{
        #region Manage Roles
        /// <summary>
        /// Set only by the DefaultRoles setter; while it is null, the handler assigns no roles.
        /// </summary>
        private List<string> _defaultRolesList;
        #endregion

        protected ToolkitScriptManager ToolkitScriptManager1;
        protected CreateUserWizard CreateUserWizard1;
        protected CreateUserWizardStep CreateUserWizardStep1;
        protected CompleteWizardStep CompleteWizardStep1;
        protected NoBot NoBot1;
		
        #region UI Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Subscribed during init so the handler is attached before the wizard raises
            // CreatedUser.
            CreateUserWizard1.CreatedUser += OnCreatedUser;
        }
		private void OnCreatedUser(object sender, System.EventArgs e)
		{
			// Role assignment goes through the wizard's own membership provider.
			UserManager userManager = new UserManager(CreateUserWizard1.MembershipProvider);
			if (_defaultRolesList != null)
			{
                foreach (string role in _defaultRolesList)
				{
                    userManager.AddUserToRole(CreateUserWizard1.UserName, role);
				}
			}

			// add to our users table
			CheckBox chkDemoMode = (CheckBox)CreateUserWizard1.CreateUserStep.ContentTemplateContainer.FindControl("chkDemoMode");

			TextBox email = (TextBox) CreateUserWizard1.CreateUserStep.ContentTemplateContainer.FindControl("Email"),
			        firstName = (TextBox) CreateUserWizard1.CreateUserStep.ContentTemplateContainer.FindControl("FirstName"),
			        lastName = (TextBox) CreateUserWizard1.CreateUserStep.ContentTemplateContainer.FindControl("LastName");

			CalbelorDB db = new CalbelorDB();
			try
			{
			    string _getResp = db.getTable(GetType().Name, "", "select count(userid) ctr from users where username='" + EscapeSql(lastName.Text) + "'", "").retMsg;

			    // The insert runs only when retMsg is exactly the text "0".
			    if (_getResp == "0")
			    {
			        // Nine pieces are joined, with each user value run through EscapeSql between
			        // literal quote separators; for example, UserName "bob" and last name "O'Neil"
			        // give 'bob','O''Neil'. The role id is fixed at 1.
			        string[] sqls = new string[9];

			        sqls[0] = "insert into users(userid, username, email, firstname, roleid) values(  '";

			        sqls[1] = EscapeSql(CreateUserWizard1.UserName);
			        sqls[2] = "','";
			        sqls[3] = EscapeSql(lastName.Text);
			        sqls[4] = "','";
			        sqls[5] = EscapeSql(email.Text);
			        sqls[6] = "','";
			        sqls[7] = EscapeSql(firstName.Text);
			        sqls[8] = "',1)";

			        string sql = string.Concat(sqls);


			        DataSet ret     = db.updTable(GetType().Name, sql, "select count(userid) ctr from users where username='" + EscapeSql(lastName.Text) + "'", "").retData;
			    }
			}
			catch (Exception)
			{
			}

		}

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal, so "O'Neil"
        /// becomes "O''Neil"; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public string DefaultRoles{
            set{
                string csv = value;
                
                // Splitting, trimming and dropping blanks turns " admin, ,editor" into [admin,
                // editor].
                string[] arr = csv.Split(',');

                _defaultRolesList = new List<string>();

                foreach (string roleName in arr)
                {
                    string name = roleName.Trim();
                    if (!string.IsNullOrEmpty(name)){
                        _defaultRolesList.Add(name.Trim());
                    }
                }
            }

            get{
                StringBuilder sb = new StringBuilder();
                if (_defaultRolesList != null){
                    foreach (string role in _defaultRolesList){
                        sb.Append(role);
                        sb.Append(", ");
                    }
                }

                // Strips the trailing ", " separator, so the getter returns "admin, editor". With
                // no roles it returns an empty string.
                if (sb.Length >= 2){
                    sb.Remove(sb.Length - 2, 2);
                }
                return sb.ToString();
            }
        }

		public CreateUserWizard CreateUserWizard{
			get{
				return CreateUserWizard1;
			}
			set{
				CreateUserWizard1 = value;
			}
		}

        protected void Page_Load(object sender, EventArgs e)
        {
            // A new GUID is made on every load, postbacks included, so the field changes on each
            // request.
            var Activation_Code=Guid.NewGuid();

            (((TextBox)CreateUserWizard1.CreateUserStep.ContentTemplateContainer.FindControl("activation_text"))).Text=       Activation_Code.ToString();
        }
        #endregion
    }
}
