// Stands in for the host's membership provider (Telerik.DataAccess.AspnetProviders.TelerikMembershipProvider),
// keeping its users in memory. It pages by row offset, sorts by a "Column [DESC]" expression and matches names and
// e-mails with % as the wildcard, as UserManager expects of it. Members nothing here calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Security;
using Telerik.Utilities.Reflection;

namespace Telerik.DataAccess.AspnetProviders
{
    public class TelerikMembershipProvider : MembershipProvider
    {
        private List<MembershipUser> users = new List<MembershipUser>();
        private Dictionary<string, string> passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public MembershipUserCollection GetAllUsers(int from, int maxRows, string sortExpr, out int totalRows)
        {
            return Page(Users(), from, maxRows, sortExpr, out totalRows);
        }

        public MembershipUserCollection FindUsersByName(string usernameToMatch, int from, int maxRows, string sortExpr, out int totalRows)
        {
            return Page(Users().Where(u => Like(u.UserName, usernameToMatch)), from, maxRows, sortExpr, out totalRows);
        }

        public MembershipUserCollection FindUsersByEmail(string emailToMatch, int from, int maxRows, string sortExpr, out int totalRows)
        {
            return Page(Users().Where(u => Like(u.Email, emailToMatch)), from, maxRows, sortExpr, out totalRows);
        }

        public MembershipUserCollection GetUsersInRole(string roleName, int from, int maxRows, string sortExpr, out int totalRows)
        {
            string[] names = (Roles.Providers[Name] ?? Roles.Provider).GetUsersInRole(roleName);
            return Page(Users().Where(u => names.Contains(u.UserName, StringComparer.OrdinalIgnoreCase)), from, maxRows, sortExpr, out totalRows);
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            return GetAllUsers(pageIndex * pageSize, pageSize, null, out totalRecords);
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            return FindUsersByName(usernameToMatch, pageIndex * pageSize, pageSize, null, out totalRecords);
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            return FindUsersByEmail(emailToMatch, pageIndex * pageSize, pageSize, null, out totalRecords);
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            lock (users)
            {
                status = String.IsNullOrEmpty(username) ? MembershipCreateStatus.InvalidUserName
                    : String.IsNullOrEmpty(password) ? MembershipCreateStatus.InvalidPassword
                    : passwords.ContainsKey(username) ? MembershipCreateStatus.DuplicateUserName : MembershipCreateStatus.Success;
                if (status != MembershipCreateStatus.Success)
                    return null;
                DateTime now = DateTime.Now;
                MembershipUser user = new MembershipUser(Name, username, providerUserKey ?? Guid.NewGuid(), email, passwordQuestion, null, isApproved, false, now, now, now, now, DateTime.MinValue);
                users.Add(user);
                passwords[username] = password;
                return user;
            }
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            lock (users)
            {
                MembershipUser user = GetUser(username, false);
                if (user == null)
                    return false;
                users.Remove(user);
                passwords.Remove(username);
            }
            RoleProvider roles = Roles.Enabled ? Roles.Providers[Name] ?? Roles.Provider : null;
            if (deleteAllRelatedData && roles != null && roles.GetRolesForUser(username).Length > 0)
                roles.RemoveUsersFromRoles(new string[] { username }, roles.GetRolesForUser(username));
            return true;
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            return Users().FirstOrDefault(u => u.UserName.Equals(username, StringComparison.OrdinalIgnoreCase));
        }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            // userIsOnline is ignored here, so no last-activity time is ever updated, though the
            // MembershipProvider contract asks for that when it is true. LastActivityDate
            // therefore keeps its creation time. GetNumberOfUsersOnline counts only users created
            // within Membership.UserIsOnlineTimeWindow, which is 15 minutes by default.
            return Users().FirstOrDefault(u => u.ProviderUserKey.Equals(providerUserKey));
        }

        public override string GetUserNameByEmail(string email)
        {
            MembershipUser user = Users().FirstOrDefault(u => String.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            return user == null ? null : user.UserName;
        }

        public override void UpdateUser(MembershipUser user)
        {
            lock (users)
            {
                int i = users.FindIndex(u => u.UserName.Equals(user.UserName, StringComparison.OrdinalIgnoreCase));
                if (i < 0)
                    throw new ArgumentException("No user " + user.UserName, "user");
                users[i] = user;
            }
        }

        public override bool ValidateUser(string username, string password)
        {
            MembershipUser user = GetUser(username, false);
            lock (users)
                return user != null && user.IsApproved && passwords[username] == password;
        }

        public override int GetNumberOfUsersOnline()
        {
            DateTime since = DateTime.Now.AddMinutes(-Membership.UserIsOnlineTimeWindow);
            return Users().Count(u => u.LastActivityDate > since);
        }

        private MembershipUser[] Users()
        {
            lock (users)
                return users.ToArray();
        }

        // SQL LIKE with % only: "a%" starts with a, "%a%" contains a; no % means the whole value.
        private static bool Like(string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, "^" + Regex.Escape(pattern ?? "").Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
        }

        private static MembershipUserCollection Page(IEnumerable<MembershipUser> found, int from, int maxRows, string sortExpr, out int totalRows)
        {
            List<MembershipUser> list = found.ToList();
            totalRows = list.Count;
            if (!String.IsNullOrEmpty(sortExpr))
            {
                string[] parts = sortExpr.Trim().Split(' ');
                list.Sort(new ObjectPropertyComparer(new PropertyAccessor(typeof(MembershipUser), parts[0]),
                    parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? ListSortDirection.Descending : ListSortDirection.Ascending).Compare);
            }
            MembershipUserCollection page = new MembershipUserCollection();
            foreach (MembershipUser user in list.Skip(from).Take(maxRows))
                page.Add(user);
            return page;
        }

        public override string ApplicationName { get; set; }
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return 5; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { return 10; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Clear; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
    }
}
