// The one page of the example: user and role upkeep through UserManager, and the four controls of Telerik.Security.
// ?user=NAME shows that user's profile in ManageProfile, &mode=View|Edit|Insert picks its mode.
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Security.WebControls;

namespace Telerik.Security.Example
{
    /// <summary>
    /// Every handler reports its outcome as text through Show into the result label, so no handler
    /// needs its own output control.
    /// </summary>
    public class DefaultPage : Page
    {
        protected TextBox userName, password, email, roleName, firstName;
        protected UsersCommands users;
        protected Label result;
        protected ManageProfile profile;
        protected PermissionSet permissions;
        protected ServicesPermissionSet services;

        // The membership provider chosen in the providers list (none: the configured one).
        private UserManager Manager
        {
            // A new UserManager is built on each read, so a handler that reads Manager twice works
            // with two instances; Manage_Command reads it once into a local.
            get { return new UserManager((string)ViewState["provider"]); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            users.Command += Users_Command;
            // The users control takes its data object from here, so its lists follow the provider
            // stored in ViewState.
            users.DataSourceCreating += delegate(object sender, UsersDataSourceEventArgs args) { args.ObjectInstance = Manager; };
            // Both permission controls get the static items of SecuredItem, so grants set through
            // them live in memory for the application's lifetime and are shared by all requests.
            permissions.Item = SecuredItem.Pages;
            services.Items = SecuredItem.Services;
            // The profile editor shows only when ?user= has a value, though Username is assigned
            // either way.
            profile.Visible = !String.IsNullOrEmpty(Request.QueryString["user"]);
            profile.Username = Request.QueryString["user"];
            // Mode is parsed ignoring case, so mode=edit works; a value that is not a Modes member
            // throws from OnInit, which has no catch.
            if (Request.QueryString["mode"] != null)
                profile.Mode = (ManageProfile.Modes)Enum.Parse(typeof(ManageProfile.Modes), Request.QueryString["mode"], true);
        }

        private void Show(string text)
        {
            // Encoding makes user names and exception messages appear as text rather than markup.
            result.Text = Server.HtmlEncode(text);
        }

        private void Show(MembershipUserCollection found, int total)
        {
            // total is the full count while found holds at most one page; with 25 users and a page
            // of 10 the text is "25 user(s): " followed by 10 names.
            Show(total + " user(s): " + String.Join(", ", found.Cast<MembershipUser>().Select(u => u.UserName)));
        }

        protected void Manage_Command(object sender, CommandEventArgs e)
        {
            UserManager manager = Manager;
            try
            {
                switch (e.CommandName)
                {
                    case "CreateUser":
                        MembershipCreateStatus status;
                        // The outcome is reported through status, such as Success or
                        // DuplicateUserName, with null question and answer and the user created as
                        // approved.
                        manager.CreateUser(userName.Text, password.Text, email.Text, null, null, true, out status);
                        Show("CreateUser: " + status);
                        break;
                    case "Validate":
                        Show("ValidateUser: " + manager.ValidateUser(userName.Text, password.Text));
                        break;
                    case "DeleteUser":
                        Show("DeleteUser: " + manager.DeleteUser(userName.Text));
                        break;
                    case "AddToRole":
                        manager.AddUserToRole(userName.Text, roleName.Text);
                        // Roles are read back after the change so the label shows what was stored.
                        Show("Roles of " + userName.Text + ": " + String.Join(", ", manager.GetRolesForUser(userName.Text)));
                        break;
                    case "RemoveFromRole":
                        manager.RemoveUserFromRole(userName.Text, roleName.Text);
                        Show("Roles of " + userName.Text + ": " + String.Join(", ", manager.GetRolesForUser(userName.Text)));
                        break;
                    case "DeleteRole":
                        Show("DeleteRole: " + manager.DeleteRole(roleName.Text, false));
                        // users is refreshed after the set of roles changes, as after CreateRole.
                        users.Refresh();
                        break;
                    case "Directory":
                        Show(DirectoryRoles());
                        break;
                    case "DirectoryProfile":
                        Show("Directory profile of " + userName.Text + ": " + DirectoryProfile());
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any command become the label text as type name and message.
                Show(ex.GetType().Name + ": " + ex.Message);
            }
        }

        // What the directory role provider (slapd) answers for the user in the user box.
        private string DirectoryRoles()
        {
            // With no provider named Directory configured, the indexer yields null and the next
            // call throws, ending in Manage_Command's catch.
            RoleProvider directory = Roles.Providers["Directory"];
            StringBuilder text = new StringBuilder("Directory roles: " + String.Join(", ", directory.GetAllRoles()));
            foreach (string role in directory.GetAllRoles())
                text.Append("\nUsers in " + role + ": " + Try(() => String.Join(", ", directory.GetUsersInRole(role))));
            // The two RoleExists checks use fixed names and no Try, so an exception there ends the
            // whole report.
            text.Append("\nRoleExists(editors): " + directory.RoleExists("editors") + ", RoleExists(guests): " + directory.RoleExists("guests"));
            text.Append("\nRoles of " + userName.Text + ": " + Try(() => String.Join(", ", directory.GetRolesForUser(userName.Text))));
            text.Append("\nIsUserInRole(" + userName.Text + ", " + roleName.Text + "): " + Try(() => directory.IsUserInRole(userName.Text, roleName.Text)));
            return text.ToString();
        }

        // The directory profile provider: reads, writes, deletes and reads again the FirstName of the user in the user box.
        private string DirectoryProfile()
        {
            ProfileProvider directory = ProfileManager.Providers["Directory"];
            SettingsContext context = new SettingsContext();
            // UserName and IsAuthenticated are the context keys a profile provider reads to know
            // whose profile to load.
            context["UserName"] = userName.Text;
            context["IsAuthenticated"] = true;
            SettingsPropertyCollection properties = new SettingsPropertyCollection();
            // Only FirstName, taken from the profile definition, is requested from the provider.
            properties.Add(ProfileBase.Properties["FirstName"]);
            // All steps run inside one Try, so the first failure replaces the whole text with its
            // exception; the last read shows what the provider returns after the deletion.
            return Try(() =>
            {
                SettingsPropertyValueCollection values = directory.GetPropertyValues(context, properties);
                string read = "read \"" + values["FirstName"].PropertyValue + "\"";
                values["FirstName"].PropertyValue = firstName.Text;
                directory.SetPropertyValues(context, values);
                read += ", written \"" + directory.GetPropertyValues(context, properties)["FirstName"].PropertyValue + "\"";
                read += ", deleted " + directory.DeleteProfiles(new[] { userName.Text });
                return read + ", read \"" + directory.GetPropertyValues(context, properties)["FirstName"].PropertyValue + "\"";
            });
        }

        private static string Try(Func<object> call)
        {
            try
            {
                // A call that returns null throws in ToString, and that NullReferenceException is
                // reported like any other.
                return call().ToString();
            }
            catch (Exception ex)
            {
                return ex.GetType().Name + ": " + ex.Message;
            }
        }

        private void Users_Command(object sender, CommandEventArgs e)
        {
            int total;
            // This handler is attached in OnInit; commands other than AllUsers and ManageRoles are
            // ignored without any text.
            if (e.CommandName == "AllUsers")
                Show(Manager.GetAllUsers(0, 10, "UserName", out total), total);
            else if (e.CommandName == "ManageRoles")
                Show("Roles: " + String.Join(", ", Manager.GetRoles().Select(r => r.Name + " (" + r.AssignedUsers + ")")));
        }

        protected void Users_SpecialCommand(object sender, CommandEventArgs e)
        {
            int total;
            try
            {
                if (e.CommandName == "CreateRole")
                {
                    Manager.CreateRole((string)e.CommandArgument);
                    users.Refresh();
                    Show("Role created: " + e.CommandArgument);
                }
                else if (e.CommandName == "SearchByLetter")
                    Show(Manager.FindUsersByName(e.CommandArgument + "%", 0, 10, "UserName", out total), total);
                else if (e.CommandName == "Select")
                    Show(Manager.GetUsersInRole((string)e.CommandArgument, 0, 10, "UserName", out total), total);
            }
            catch (Exception ex)
            {
                Show(ex.GetType().Name + ": " + ex.Message);
            }
        }

        protected void Users_ProviderChanged(object sender, ProviderChangedEventArgs e)
        {
            // The provider name is stored before Manager is read, so this message and later
            // postbacks use the new provider.
            ViewState["provider"] = e.ProviderName;
            Show("Provider " + Manager.MembershipProvider.Name + ", " + Manager.GetAllUsersCount() + " user(s)");
        }

        protected void Profile_Saved(object sender, EventArgs e)
        {
            Show("Profile saved for " + profile.Username);
        }

        protected void Permissions_Updated(object sender, EventArgs e)
        {
            // Pages comes first, then each service, with one line per role entry, e.g. "Search
            // editors: grant 1, deny 0".
            SecuredItem[] items = new[] { SecuredItem.Pages }.Concat(SecuredItem.Services.Cast<SecuredItem>()).ToArray();
            Show(String.Join("\n", items.SelectMany(i => i.Permissions.Select(p => i.ServiceName + " " + p.Key + ": grant " + p.Value.Grant + ", deny " + p.Value.Deny))));
        }
    }
}
