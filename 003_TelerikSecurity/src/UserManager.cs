/*
 * Wraps one membership provider and one role provider, both picked by name at construction, behind
 * a single manager for user and role upkeep. User queries use the provider's own paging when the
 * provider is of the self-paging type. Otherwise the whole result is fetched, sorted in memory by
 * GetSortedList and cut to a page by GetRange. Role changes first pass a constraint where one
 * applies, then go to the provider, and then mark the current principal's cached role list stale
 * if that principal was affected. Static helpers read the current principal from the HTTP context
 * or the thread, and Default shares one instance built with the default providers. A RolePrincipal's Identity and
 * IsInRole are called through IPrincipal, as Mono's RolePrincipal does not derive from ClaimsPrincipal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using Telerik.DataAccess.AspnetProviders;
using Telerik.Security.Configuration;
using Telerik.Utilities;
using Telerik.Utilities.Reflection;

namespace Telerik.Security
{
	public class UserManager
	{
		private MembershipProvider membershipProvider;
		private RoleProvider roleProvider;
		/// <summary>
		/// Shared instance, created lazily by the Default property.
		/// </summary>
		private static UserManager _default;
		# region .ctors
		
		#region UserManager ()
		/// <summary>
		/// Creates a new instance of the UserManager class for the default providers.
		/// </summary>
		public UserManager() : this(String.Empty){}
		#endregion
		
		#region UserManager(string providerName)
		/// <summary>
		/// Creates a new instance of the UserManager class for the specified provider names.
		/// </summary>
		/// <param name="providerName">The name of the provider for managing users and roles.</param>
		public UserManager(string providerName)
		{
			// An empty name falls back to the configured name. If that is empty too, the default
			// providers are used.
			if (String.IsNullOrEmpty(providerName))
			{
				providerName = ConfigHelper.Handler.CmsProvidersName;
			}
			
			if (!String.IsNullOrEmpty(providerName))
			{
				// An unknown name gives null from the provider collection, so the default
				// membership provider is used instead.
				membershipProvider = Membership.Providers[providerName];
				
				if (membershipProvider == null)
				{
					membershipProvider = Membership.Provider;
				}
				
				// With role management disabled, the role provider stays null. The RoleProvider
				// property throws before that null could be handed out.
				if (Roles.Enabled)
				{
					roleProvider = Roles.Providers[providerName];
					if (roleProvider == null)
					{
						roleProvider = Roles.Provider;
					}
				}
			}
			else
			{
				membershipProvider = Membership.Provider;
				roleProvider = Roles.Enabled ? Roles.Provider : null;
			}
		}
		
		#endregion 
		# endregion

		/// <summary>
		/// Cached user total, where -1 means not yet read. Creates and deletes adjust it, and paged
		/// listing replaces it with the provider's total.
		/// </summary>
		private int usersCount = -1;
		
		#region GetAllUsersCount ()
		
		public int GetAllUsersCount()
		{
			if (usersCount < 0)
			{
				// Only the out total is wanted here; the returned page of one is discarded.
				MembershipProvider.GetAllUsers(0, 1, out usersCount);
			}
			return usersCount;
		}
		#endregion

		#region CreateUser (string username, string password)
		public MembershipUser CreateUser(string username, string password)
		{
			return CreateUser(username, password, String.Empty);
		}
		#endregion
		
		#region CreateUser (string username, string password, string email)
		public MembershipUser CreateUser(string username, string password, string email)
		{
			MembershipCreateStatus status;
			return CreateUser(username, password, email, null, null, true, out status);
		}
		#endregion

		#region CreateUser (string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out MembershipCreateStatus status)
		public MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out MembershipCreateStatus status)
		{
			return CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, null, out status);
		}
		#endregion
    
		#region CreateUser (string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
		public MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
		{
			MembershipUser user = MembershipProvider.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey, out status);
			if (user != null && usersCount >= 0)
			{
				// Keeps a cached total in step without asking the provider again.
				usersCount++;
			}
			return user;
		}
		#endregion
		
		#region DeleteUser (string username)
		public bool DeleteUser(string username)
		{
			// The constraint throws before anything is deleted if the user holds an unrestricted
			// role. The true argument also asks the provider to remove the user's related data.
			Constraints.Enforce(new NotDeletingUnrestrictedUserConstraint(username, RoleProvider));			
			
			if (MembershipProvider.DeleteUser(username, true))
			{
				usersCount--;
				return true;
			}
			return false;
		}
		# endregion

		#region GetAllUsers
		/// <summary>
		/// Gets a collection of MembershipUser objects containing the user information
		/// from the database 
		/// </summary>
		/// <param name="from">
		/// The zero-based index of the first user to retrieve
		/// </param>
		/// <param name="maxRows">
		/// The number of rows to return
		/// </param>
		/// <param name="sortExpr">
		/// The field and direction to sort by. 
		/// UserName, Email, and CreateDate are valid sort fields.
		/// </param>
		/// <param name="totalRows">
		/// The total number of Users registered in the database
		/// </param>
		/// <returns>
		/// A MembershipUserCollection containing the current page 
		/// of users
		/// </returns>
		#endregion
		public MembershipUserCollection GetAllUsers(int from, int maxRows, string sortExpr, out int totalRows)
		{			
			// Negative offsets are rejected. A maxRows below 1 means all users here, while the
			// Find and role methods reject it.
			if (from < 0) 
			{
				throw new ArgumentException("from");
			}
			
			if (maxRows < 1)
			{
				maxRows = Int32.MaxValue;
			}			
			
			MembershipUserCollection users;
			// A provider of the self-paging type pages and sorts on its own. Any other provider
			// returns every user, and the result is then sorted and sliced here.
			if (MembershipProvider is TelerikMembershipProvider)
			{
				users = ((TelerikMembershipProvider)MembershipProvider).GetAllUsers(from, maxRows, sortExpr, out totalRows);
			}
			else
			{
				users = MembershipProvider.GetAllUsers(0, Int32.MaxValue, out totalRows);
				// Zero or one user is returned as is, without sorting and without applying from.
				if (users.Count > 1)
				{
					users = GetRange(GetSortedList(users, sortExpr), from, maxRows);	
				}
			}
			// The total from either branch refreshes the cached count used by GetAllUsersCount.
			usersCount = totalRows;
			return users;
		}
		
		#region FindUsersByName
		public MembershipUserCollection FindUsersByName(string usernameToMatch, int from, int maxRows, string sortExpr, out int totalRows)
		{
			if (from < 0) 
			{
				throw new ArgumentException("from");
			}
			
			if (maxRows < 1)
			{
				throw new ArgumentException("maxRows");
			}			
			
			if (MembershipProvider is TelerikMembershipProvider)
			{
				return ((TelerikMembershipProvider)MembershipProvider).FindUsersByName(usernameToMatch, from, maxRows, sortExpr, out totalRows);
			}
			else
			{
				// The directory provider uses * as its wildcard, so a leading or trailing %
				// becomes *. For example, %smith% turns into *smith*, and a lone % turns into *.
				if (MembershipProvider is ActiveDirectoryMembershipProvider)
				{
					StringBuilder sb = new StringBuilder(usernameToMatch);
                    if (usernameToMatch.StartsWith("%")) 
                    {
                        sb.Remove(0, 1);
						sb.Insert(0, "*");
                    }
                    if (usernameToMatch.EndsWith("%") && usernameToMatch.Length > 1) 
                    {
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append("*");
                    }
					usernameToMatch = sb.ToString();
				}
				// Every match is fetched so that sorting and paging can be done in memory below.
				MembershipUserCollection users = MembershipProvider.FindUsersByName(usernameToMatch, 0, Int32.MaxValue, out totalRows);
				if (users.Count > 1)
				{
					return GetRange(GetSortedList(users, sortExpr), from, maxRows);	
				}
				return users;
			}
		}
		
		#endregion

		#region FindUsersByEmail
		public MembershipUserCollection FindUsersByEmail(string emailToMatch, int from, int maxRows, string sortExpr, out int totalRows)
		{
			if (from < 0) 
			{
				throw new ArgumentException("from");
			}
			
			if (maxRows < 1)
			{
				throw new ArgumentException("maxRows");
			}			
			
			if (MembershipProvider is TelerikMembershipProvider)
			{
				return ((TelerikMembershipProvider)MembershipProvider).FindUsersByEmail(emailToMatch, from, maxRows, sortExpr, out totalRows);
			}
			else
			{
				MembershipUserCollection users = MembershipProvider.FindUsersByEmail(emailToMatch, 0, Int32.MaxValue, out totalRows);
				if (users.Count > 1)
				{
					return GetRange(GetSortedList(users, sortExpr), from, maxRows);	
				}
				return users;
			}
		}
					
		# endregion

		#region GetUsersInRole
		/// <summary>
		/// Gets a collection of MembershipUser objects containing the users in a given role
		/// </summary>
		/// <param name="roleName">
		/// The role name
		/// </param>
		/// <param name="from">
		/// The index of the first user in the role to retrieve 
		/// </param>
		/// <param name="maxRows">
		/// The number of users in the role to return
		/// </param>
		/// <param name="sortExpr">
		/// The field and direction to sort by
		/// UserName and Email are valid sort fields
		/// </param>
		/// <param name="totalRows">
		/// The total number of users that belong to the given role
		/// </param>
		/// <returns>
		/// A MembershipUserCollection containing the current page 
		/// of users within the given role
		/// </returns>
		#endregion
		public MembershipUserCollection GetUsersInRole(string roleName, int from, int maxRows, string sortExpr, out int totalRows)
		{
			if (from < 0) 
			{
				throw new ArgumentException("from");
			}
			
			if (maxRows < 1)
			{
				throw new ArgumentException("maxRows");
			}			
			
			if (MembershipProvider is TelerikMembershipProvider)
			{
				return ((TelerikMembershipProvider)MembershipProvider).GetUsersInRole(roleName, from, maxRows, sortExpr, out totalRows);
			}	
			else
			{
				// Without provider paging, names come from the role provider and each is resolved
				// to a user. Names that no longer resolve are left out, so totalRows counts only
				// the resolved users.
				MembershipUserCollection users = new MembershipUserCollection();
				string[] usernames = GetUsersInRole(roleName);
				foreach(string username in usernames)
				{
					MembershipUser member = this.GetUser(username);
					if (member != null) 
					{
						users.Add(member);
					}
				}
		
				totalRows = users.Count;
				if (users.Count > 1)
				{
					return GetRange(GetSortedList(users, sortExpr), from, maxRows);	
				}
				return users;			
			}
		}
		
		#region Membership Wrapper Methods
		public int GetNumberOfUsersOnline()
		{
			return MembershipProvider.GetNumberOfUsersOnline();
		}

		public MembershipUser GetUser()
		{
			// Uses the current principal's name and does not mark the user as online.
			return GetUser(GetCurrentUserName(), false);
		}

		public MembershipUser GetUser(bool userIsOnline)
		{
			return GetUser(GetCurrentUserName(), userIsOnline);
		}

		public MembershipUser GetUser(object providerUserKey)
		{
			return GetUser(providerUserKey, false);
		}

		public MembershipUser GetUser(string username)
		{
			return GetUser(username, false);
		}

		public MembershipUser GetUser(object providerUserKey, bool userIsOnline)
		{
			// A null key is rejected here, before the provider is called.
			if (providerUserKey == null) 
			{
				throw new ArgumentNullException("providerUserKey");
			}
			return MembershipProvider.GetUser(providerUserKey, userIsOnline);
		}

		public MembershipUser GetUser(string username, bool userIsOnline)
		{
			return MembershipProvider.GetUser(username, userIsOnline);
		}
		
		public string GetUserNameByEmail(string emailToMatch)
		{
			return MembershipProvider.GetUserNameByEmail(emailToMatch);
		}
		
		public void UpdateUser(MembershipUser user)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
			MembershipProvider.UpdateUser(user);
		}

		public bool ValidateUser(string username, string password)
		{
			return MembershipProvider.ValidateUser(username, password);
		}
		#endregion

		#region Roles Wrapper Methods
		public void AddUsersToRole(string[] usernames, string roleName)
		{
			// After the provider commits, a current principal from the same provider with a cached
			// role list is marked dirty if it is among the users, so its roles reload. Any failure
			// in that refresh is swallowed, so a change that was already made is not reported as
			// failed.
			EnsureEnabled();
			RoleProvider.AddUsersToRoles(usernames, new string[] {roleName});
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached) 
				{
					foreach (string username in usernames) 
					{
						if (((IPrincipal)user).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase))
						{
							user.SetDirty();
							break;
						}
					}
				}
			}
			catch {}
		}

		public void AddUsersToRoles(string[] usernames, string[] roleNames)
		{
			// Same cache refresh as AddUsersToRole, for several roles at once.
			EnsureEnabled();
			RoleProvider.AddUsersToRoles(usernames, roleNames);
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached) 
				{
					foreach (string username in usernames) 
					{
						if (((IPrincipal)user).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase))
						{
							user.SetDirty();
							break;
						}
					}
				}
			}
			catch {}
		}

		public void AddUserToRole(string username, string roleName)
		{
			// Same cache refresh, for a single user, compared ignoring case.
			EnsureEnabled();
			RoleProvider.AddUsersToRoles(new string[]{username}, new string[] {roleName});
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached && ((IPrincipal)user).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) 
				{
					user.SetDirty();
				}
			}
			catch {}
		}

		public void AddUserToRoles(string username, string[] roleNames)
		{
			EnsureEnabled();
			RoleProvider.AddUsersToRoles(new string[]{username}, roleNames);
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached && ((IPrincipal)user).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) 
				{
					user.SetDirty();
				}
			}
			catch {}
		}

		public void CreateRole(string roleName)
		{
			EnsureEnabled();
			RoleProvider.CreateRole(roleName);
		}

		public bool DeleteRole(string roleName)
		{
			return DeleteRole(roleName, true);
		}

		public bool DeleteRole(string roleName, bool throwOnPopulatedRole)
		{
			EnsureEnabled();
			// The constraint runs before the provider call, so an unrestricted role is never
			// passed on for deletion. throwOnPopulatedRole goes to the provider unchanged.
			Constraints.Enforce(new NotDeletingUnrestrictedRolesConstraint(roleName, RoleProvider));			
			
			bool roleDeleted = RoleProvider.DeleteRole(roleName, throwOnPopulatedRole);
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				// IsInRole reads the principal's cached list, which still holds the deleted role
				// at this point, so membership can still be detected.
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached && ((IPrincipal)user).IsInRole(roleName)) 
				{
					user.SetDirty();
				}
			}
			catch {}
			return roleDeleted;
		}

		/// <summary>
		/// Guards every role operation and the RoleProvider property, throwing ApplicationException
		/// when role management is off.
		/// </summary>
		private void EnsureEnabled()
		{
			if (!Roles.Enabled)
			{
				throw new ApplicationException("Role feature is not enabled.");
			}
		}

		public string[] FindUsersInRole(string roleName, string usernameToMatch)
		{
			EnsureEnabled();
			return RoleProvider.FindUsersInRole(roleName, usernameToMatch);
		}
		
		/// <summary>
		/// Makes one provider call per role to count its users, so the cost grows with the number
		/// of roles.
		/// </summary>
		public IList<RoleInfo> GetRoles()			
		{
			string[] roles = GetAllRoles();
			List<RoleInfo> result = new List<RoleInfo>();
			
			foreach (string roleName in roles)
			{
				result.Add(new RoleInfo(roleName, GetUsersInRole(roleName).Length));
			}
			
			return result;
		}

		public string[] GetAllRoles()
		{
			EnsureEnabled();
			return RoleProvider.GetAllRoles();
		}

		public string[] GetRolesForUser()
		{
			return GetRolesForUser(GetCurrentUserName());			
		}

		public string[] GetRolesForUser(string username)
		{
			EnsureEnabled();
			
			// An empty name, as from an anonymous context, yields no roles without asking the
			// provider.
			if (username.Length < 1) 
			{
				return new string[0];
			}
			
			string[] roles;
			RolePrincipal user = GetCurrentUser() as RolePrincipal;
			// For the current user, the principal's own role list is used; it may come from its
			// cache rather than the provider.
			if (user != null && user.ProviderName.Equals(RoleProvider.Name) && username.Equals(((IPrincipal)user).Identity.Name, StringComparison.OrdinalIgnoreCase))
			{
				roles = user.GetRoles();
			}
			else
			{
				roles = RoleProvider.GetRolesForUser(username);
			}
			
			return roles;
		}
		
		public string[] GetUsersInRole(string roleName)
		{
			EnsureEnabled();
			return RoleProvider.GetUsersInRole(roleName);
		}

		public bool IsUserInRole(string roleName)
		{
			return IsUserInRole(GetCurrentUserName(), roleName);
		}

		public bool IsUserInRole(string username, string roleName)
		{
			EnsureEnabled();
			
			bool isUserInRole = false;
			
			// An empty name is never in a role, and the provider is not called.
			if (username.Length < 1) 
			{
				return false;
			}
			
			RolePrincipal user = GetCurrentUser() as RolePrincipal;
			// Same shortcut as GetRolesForUser: the current user's membership is read from the
			// principal.
			if (user != null && user.ProviderName == RoleProvider.Name && username.Equals(((IPrincipal)user).Identity.Name, StringComparison.OrdinalIgnoreCase)) 
			{
				isUserInRole = ((IPrincipal)user).IsInRole(roleName);
			}
			else
			{
				isUserInRole = RoleProvider.IsUserInRole(username, roleName);
			}
			
			return isUserInRole;
		}

		public void RemoveUserFromRole(string username, string roleName)
		{
			EnsureEnabled();
			// The constraint throws before removal if the user is the only member of an
			// unrestricted role.
			Constraints.Enforce(new NotRemovingLastUnrestrictedUserConstraint(username, roleName, RoleProvider));			
			RoleProvider.RemoveUsersFromRoles(new string[]{username}, new string[] {roleName});
			try
			{
				RolePrincipal user = GetCurrentUser() as RolePrincipal;
				if (user != null && user.ProviderName == RoleProvider.Name && user.IsRoleListCached && ((IPrincipal)user).Identity.Name.Equals(username, StringComparison.OrdinalIgnoreCase)) 
				{
					user.SetDirty();
				}
			}
			catch {}
		}

		public bool RoleExists(string roleName)
		{
			EnsureEnabled();
			return RoleProvider.RoleExists(roleName);
		}
		#endregion

		public MembershipProvider MembershipProvider
		{
			get {return membershipProvider;}
		}

		public RoleProvider RoleProvider
		{
			get 
			{
				EnsureEnabled();
				return roleProvider;
			}
		}

        public string[] GetUnrestrictedRoles()
        {
            // Reads roles from configuration, not from the provider. Names are lower-cased, so
            // callers must compare them in lower case.
            List<String> unrestrictedRoles = new List<String>();
            foreach (RoleSettings rs in ConfigHelper.Handler.Roles)
            {
            	if (rs.Permission == PermissionState.Unrestricted)
            	{
				    unrestrictedRoles.Add(rs.Name.ToLower());
            	}
            }
            return unrestrictedRoles.ToArray();
        }
        
        #region private GetRange
        private MembershipUserCollection GetRange(IList users, int from, int maxRows)
        {
        	MembershipUserCollection range = new MembershipUserCollection();
        	// Takes items from index from up to from plus maxRows, clipped to the list end. For
        	// example, with 25 users, from 20 and maxRows 10, numRows is min(25, 30) = 25 and
        	// indices 20 to 24 come back. A negative maxRows takes everything from from onward,
        	// and a from at or past the end gives an empty collection.
        	int numRows = maxRows < 0 ? users.Count : (int)Math.Min(users.Count, (long)from + maxRows);
        	for (int i = from; i < numRows; i++)
        	{
        		range.Add((MembershipUser)users[i]);
        	}
        	return range;
        }
        #endregion
        
        #region private GetSortedList
        private ArrayList GetSortedList(ICollection items, string sortBy)
        {
        	// Sorts a copy, so the caller's collection keeps its order. A null or empty sortBy
        	// returns the copy unsorted.
        	ArrayList sortedlist = new ArrayList(items);
        	if (!string.IsNullOrEmpty(sortBy))
        	{
        		string order = null;
        		// The expression is a column name followed by an optional direction, separated by
        		// a space. "Email DESC" sorts by Email descending; any other direction, including
        		// lower-case desc, sorts ascending.
        		string[] cols = sortBy.Split(' ');
        		string column = cols[0].Trim();
        		if (cols.Length > 1)
        		{
        			order = cols[1].Trim();
        		}

        		ListSortDirection sortOrder = (order == "DESC" ? ListSortDirection.Descending : ListSortDirection.Ascending);

        		IComparer comparer = null;
        		// Callers only pass two or more items, so a first element exists and supplies the
        		// type whose property is read.
        		Type itemType = sortedlist[0].GetType();
        		// Reflection-based property lookup is used only when full reflection permission is
        		// granted. Otherwise UsersComparer is used, which knows only UserName, Email and
        		// CreationDate.
        		if (SecurityManager.IsGranted(new ReflectionPermission(PermissionState.Unrestricted)))
        		{
        			IPropertyAccessor propertyAccessor = new PropertyAccessor(itemType, column);
        			comparer = new ObjectPropertyComparer(propertyAccessor, sortOrder);
        		}
        		else
        		{
        			comparer = new UsersComparer(column, sortOrder);
        		}
        		
        		sortedlist.Sort(comparer);
        	}
        	return sortedlist;
        }
        #endregion
        
        # region Helpers 
        
        public static string[] GetCurrentUserRoles()
        {
            // Compares the principal's role provider name with the default membership provider's
            // name, so roles are returned only when both share a name.
            return GetCurrentUserRoles(Default.MembershipProvider.Name);
        }

        /// <summary>
        /// Returns an empty array rather than null when there is no role principal or it belongs to
        /// another provider.
        /// </summary>
        public static string[] GetCurrentUserRoles(string providerName)
        {
            string[] roles;
            RolePrincipal user = GetCurrentUser() as RolePrincipal;
            if (user != null && user.ProviderName.Equals(providerName))
            {
                roles = user.GetRoles();
            }
            else
            {
                roles = new string[0];
            }
            
            return roles;
        }

        public static bool IsCurrentUserInRole(string roleName)
        {
            return  IsCurrentUserInRole(roleName, Default.MembershipProvider.Name);
        }

        public static bool IsCurrentUserInRole(string roleName, string providerName)
        {
            RolePrincipal user = GetCurrentUser() as RolePrincipal;
            return user != null && user.ProviderName.Equals(providerName) && ((IPrincipal)user).IsInRole(roleName);
        }

        public static IPrincipal GetCurrentUser()
        {
            // Outside a hosted application, or outside a request, the thread's principal is used.
            if (HostingEnvironment.IsHosted)
            {
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    return context.User;
                }
            }
            return System.Threading.Thread.CurrentPrincipal;
        }

        public static string GetCurrentUserName()
        {
            IPrincipal currentUser = GetCurrentUser();
            if (currentUser != null && currentUser.Identity != null)
            {
                return currentUser.Identity.Name;
            }
            // Returns an empty string rather than null, and the role lookups treat an empty name
            // as no user.
            return String.Empty;
        }

		public static UserManager Default
		{
			get 
			{
				// Created on first use with the default providers and then shared by every caller.
				if (_default == null)
				{
					_default = new UserManager();
				}
				return _default;
			}
		}
		
		public void SetAuthenticationCookie(HttpCookie cookie)
		{
			// Rebuilds the forms ticket so its user data carries the role provider name, copying
			// version, name, dates, persistence and path. A persistent ticket also sets the cookie
			// expiry, so the browser keeps the cookie until the ticket expires.
			FormsAuthenticationTicket currentTicket = FormsAuthentication.Decrypt(cookie.Value);
			FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(currentTicket.Version, currentTicket.Name, 
			                                                                 currentTicket.IssueDate, currentTicket.Expiration,
			                                                                 currentTicket.IsPersistent, RoleProvider.Name, 
			                                                                 currentTicket.CookiePath); 
			if (currentTicket.IsPersistent == true) 
			{
				cookie.Expires = currentTicket.Expiration;
			}
			cookie.Value = FormsAuthentication.Encrypt(ticket);
		}
		
		# endregion
		
		private class UsersComparer : IComparer
		{
			public UsersComparer(string sortBy, ListSortDirection direction)
			{
				// An unknown column leaves subComparer null, and then every pair compares equal.
				switch (sortBy)
				{
					case "UserName" :
						subComparer = new NameSubComparer();
						break;
					case "Email" :
						subComparer = new EmailSubComparer();
						break;
					case "CreationDate" :
						subComparer = new CreationDateSubComparer();
						break;
				}
				this.direction = direction;
			}
			
			public int Compare(object x, object y)
			{
				if (subComparer == null)
				{
					return 0;
				}
				
				MembershipUser a = x as MembershipUser;
				MembershipUser b = y as MembershipUser;
				// Ascending puts null items first. The descending branch swaps both the null order
				// and the arguments, which puts nulls last and reverses the property order.
				if (direction == ListSortDirection.Ascending)
				{
					if (a != null && b == null)
					{
						return 1;
					}
					else if(a == null && b != null)
					{
						return -1;
					}
					else
					{
						return subComparer.Compare(a, b);
					}
				}
				else
				{
					if (b != null && a == null)
					{
						return 1;
					}
					else if(b == null && a != null)
					{
						return -1;
					}
					else
					{
						return subComparer.Compare(b, a);
					}					
				}
			}
			
			private abstract class SubComparerBase
			{
				public int Compare(MembershipUser a, MembershipUser b)
				{
					// The left user's property value is compared with the right one's through
					// IComparable; a null value, such as a missing email, sorts first.
					return Comparer.Default.Compare(this.GetProperty(a), GetProperty(b));
				}
				
				protected abstract IComparable GetProperty(MembershipUser user);
			}
			
			private class NameSubComparer : SubComparerBase
			{
				protected override IComparable GetProperty(MembershipUser user)
				{
					return user.UserName;
				}
			}
			
			private class EmailSubComparer : SubComparerBase
			{
				protected override IComparable GetProperty(MembershipUser user)
				{
					return user.Email;
				}
			}

			private class CreationDateSubComparer : SubComparerBase
			{
				protected override IComparable GetProperty(MembershipUser user)
				{
					return user.CreationDate;
				}
			}
			
			private SubComparerBase subComparer;
			private ListSortDirection direction;
		}
	}
}
