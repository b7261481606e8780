/*
 * Exercises UserManager inside Hosted.Run, with each test building a fresh manager and checking
 * its answers against the Membership API or against its own other methods. Users, paging and
 * searching, roles with the request's current user, the forms authentication cookie, and the
 * guards on unrestricted roles each get one test. Users and roles created here are not all
 * deleted, so counts are compared before and after a step rather than as fixed totals, except
 * within the pg- names used only by the paging test.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using Telerik.Security;
using Xunit;

namespace Tests
{
    // UserManager over the host's membership and role providers, in an application configured as the example.
    public class UserManagerTests
    {
        [Fact]
        public void Users_CreateGetUpdateValidateDeleteAndCount()
        {
            Hosted.Run(() =>
            {
                UserManager manager = new UserManager();
                MembershipCreateStatus status;
                Assert.NotNull(manager.CreateUser("ursula", "pw1", "ursula@example.org", null, null, true, out status));
                Assert.Equal(MembershipCreateStatus.Success, status);
                // A repeated name fails with a null user and DuplicateUserName, even with another
                // password and an empty email.
                Assert.Null(manager.CreateUser("ursula", "pw2", "", null, null, true, out status));
                Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
                Assert.Equal(Membership.GetAllUsers().Count, manager.GetAllUsersCount());

                // The upper-case name still finds "ursula", so name lookup here ignores case.
                MembershipUser user = manager.GetUser("URSULA");
                user.Email = "u@example.org";
                manager.UpdateUser(user);
                // Reading back through the key overload shows UpdateUser stored the new email, not
                // only the local object.
                Assert.Equal("u@example.org", manager.GetUser(user.ProviderUserKey).Email);
                Assert.Equal("ursula", manager.GetUserNameByEmail("u@example.org"));
                Assert.True(manager.ValidateUser("ursula", "pw1"));
                Assert.False(manager.ValidateUser("ursula", "wrong"));

                // Counting just before the delete keeps users left by other tests out of the
                // comparison.
                int before = manager.GetAllUsersCount();
                Assert.True(manager.DeleteUser("ursula"));
                Assert.Null(manager.GetUser("ursula"));
                Assert.Equal(before - 1, manager.GetAllUsersCount());
                // A second delete of the same name returns false instead of throwing.
                Assert.False(manager.DeleteUser("ursula"));
                // The object cast selects the key overload; a null key throws.
                Assert.Throws<ArgumentNullException>(() => manager.GetUser((object)null));
            });
        }

        [Fact]
        public void Users_ArePagedSortedAndSearchedWithPercent()
        {
            Hosted.Run(() =>
            {
                UserManager manager = new UserManager();
                manager.CreateRole("pagers");
                foreach (string name in new[] { "pg-d", "pg-b", "pg-e", "pg-a", "pg-c" })
                    manager.CreateUser(name, "pw", name.Substring(3) + "@pg.example.org");
                manager.AddUsersToRole(new[] { "pg-a", "pg-c", "pg-e" }, "pagers");
                int total;

                // The first number acts as a starting row: from 1, taking 2 of pg-a..pg-e sorted
                // by name gives pg-b and pg-c, while total still counts all 5 matches of the %
                // pattern.
                MembershipUserCollection page = manager.FindUsersByName("pg-%", 1, 2, "UserName", out total);
                Assert.Equal(5, total);
                Assert.Equal(new[] { "pg-b", "pg-c" }, page.Cast<MembershipUser>().Select(u => u.UserName));
                // Sorted by email descending (e, d, c, b, a), rows 0 to 2 are pg-e, pg-d, pg-c.
                page = manager.FindUsersByEmail("%@pg.example.org", 0, 3, "Email DESC", out total);
                Assert.Equal(new[] { "pg-e", "pg-d", "pg-c" }, page.Cast<MembershipUser>().Select(u => u.UserName));
                // Role members sorted are pg-a, pg-c, pg-e; starting at row 2 leaves only pg-e
                // even though 10 rows are allowed.
                page = manager.GetUsersInRole("pagers", 2, 10, "UserName", out total);
                Assert.Equal(3, total);
                Assert.Equal("pg-e", page.Cast<MembershipUser>().Single().UserName);
                // For GetAllUsers a row count of 0 returns every user, matching GetAllUsersCount.
                Assert.Equal(manager.GetAllUsersCount(), manager.GetAllUsers(0, 0, "UserName DESC", out total).Count);
                // Without % the pattern must match a whole name, so "pg" finds nobody.
                Assert.Empty(manager.FindUsersByName("pg", 0, 10, null, out total));
                Assert.Throws<ArgumentException>(() => manager.GetAllUsers(-1, 10, null, out total));
                // Unlike GetAllUsers, FindUsersByName rejects a row count of 0.
                Assert.Throws<ArgumentException>(() => manager.FindUsersByName("pg-%", 0, 0, null, out total));
            });
        }

        [Fact]
        public void Roles_CreateAddRemoveDeleteCountsAndCurrentUser()
        {
            Hosted.Run(() =>
            {
                UserManager manager = new UserManager();
                manager.CreateUser("rita", "pw");
                manager.CreateUser("rolf", "pw");
                manager.CreateRole("reviewers");
                manager.AddUserToRoles("rita", new[] { "reviewers" });
                manager.AddUsersToRoles(new[] { "rolf" }, new[] { "reviewers" });
                Assert.True(manager.RoleExists("reviewers"));
                // AssignedUsers counts rita and rolf, added through the two different overloads.
                Assert.Equal(2, manager.GetRoles().Single(r => r.Name == "reviewers").AssignedUsers);
                Assert.Equal(new[] { "reviewers" }, manager.GetRolesForUser("rita"));
                Assert.True(manager.IsUserInRole("rolf", "reviewers"));
                // The % pattern filters members by name, so "ro%" keeps rolf and drops rita.
                Assert.Equal(new[] { "rolf" }, manager.FindUsersInRole("reviewers", "ro%"));
                manager.RemoveUserFromRole("rolf", "reviewers");
                Assert.False(manager.IsUserInRole("rolf", "reviewers"));

                // The current user as a site sees it: the request's user.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
                // The finally block clears HttpContext.Current so no later code sees this fake
                // request.
                try
                {
                    HttpContext.Current.User = new RolePrincipal(new GenericIdentity("rita"));
                    Assert.Equal("rita", UserManager.GetCurrentUserName());
                    Assert.Equal(new[] { "reviewers" }, UserManager.GetCurrentUserRoles());
                    Assert.True(UserManager.IsCurrentUserInRole("reviewers"));
                    // Overloads without a user name use the request's user, here rita.
                    Assert.True(manager.IsUserInRole("reviewers"));
                    Assert.Equal(new[] { "reviewers" }, manager.GetRolesForUser());
                }
                finally
                {
                    HttpContext.Current = null;
                }

                // rita is still a member, so the one-argument DeleteRole throws, while passing
                // false deletes the role anyway.
                Assert.Throws<System.Configuration.Provider.ProviderException>(() => manager.DeleteRole("reviewers"));
                Assert.True(manager.DeleteRole("reviewers", false));
                Assert.False(manager.RoleExists("reviewers"));
            });
        }

        [Fact]
        public void AuthenticationCookie_CarriesTheRoleProviderName()
        {
            Hosted.Run(() =>
            {
                HttpCookie cookie = FormsAuthentication.GetAuthCookie("rita", true);
                // SetAuthenticationCookie rewrites the cookie value: the decrypted ticket keeps
                // the name, carries the role provider name "Host" as UserData, and its expiration
                // is copied to the cookie.
                new UserManager().SetAuthenticationCookie(cookie);
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
                Assert.Equal("rita", ticket.Name);
                Assert.Equal("Host", ticket.UserData);
                Assert.Equal(ticket.Expiration, cookie.Expires);
            });
        }

        // The three constraints read the role settings of telerik/security (administrators unrestricted, auditors not).
        [Fact]
        public void Constraints_GuardUnrestrictedRolesAndTheirUsers()
        {
            Hosted.Run(() =>
            {
                UserManager manager = new UserManager();
                manager.CreateRole("administrators");
                manager.CreateRole("auditors");
                manager.CreateUser("ada", "pw");
                manager.CreateUser("abe", "pw");
                manager.AddUserToRole("ada", "administrators");
                manager.AddUserToRole("abe", "auditors");

                Assert.Equal("A user in a role with unrestricted permissions cannot be deleted.",
                    Assert.Throws<InvalidOperationException>(() => manager.DeleteUser("ada")).Message);
                Assert.Throws<InvalidOperationException>(() => manager.DeleteRole("administrators"));
                // A differently cased name and the false argument still do not get past the guard
                // on an unrestricted role.
                Assert.Throws<InvalidOperationException>(() => manager.DeleteRole("Administrators", false));
                Assert.Throws<InvalidOperationException>(() => manager.RemoveUserFromRole("ada", "administrators"));
                // The refused removal leaves ada's membership unchanged.
                Assert.True(manager.IsUserInRole("ada", "administrators"));

                // Once abe is also in administrators, removing and then deleting ada succeed.
                manager.AddUserToRole("abe", "administrators");
                manager.RemoveUserFromRole("ada", "administrators");
                Assert.True(manager.DeleteUser("ada"));
                // auditors is not unrestricted, so it deletes even with abe still a member.
                Assert.True(manager.DeleteRole("auditors", false));
            });
        }
    }
}
