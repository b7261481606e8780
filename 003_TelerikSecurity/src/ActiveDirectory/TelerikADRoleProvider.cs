/*
 * Answers ASP.NET role queries from an LDAP directory reached through System.DirectoryServices,
 * while every call that would change roles throws. Initialize reads the provider attributes in a
 * fixed order and removes each one it consumes, so any key left over is reported as unrecognized.
 * It must finish before any query, because every later search uses the connection path,
 * credentials, bind type and filters it stores. A user's roles come from the SIDs in the user
 * entry's tokenGroups, translated to account names, and a role's users come from the group's
 * member list. The list of all roles comes from the groupMaps setting or, when that is empty, from
 * one directory search made during Initialize.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Text;
using System.Web;
using System.Web.Security;
using Telerik.Cms.Web.UI;
using System.DirectoryServices;
using System.Configuration;
using Telerik.Security.Resources;
using Telerik.Secutity.Utilities;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Telerik.Security.ActiveDirectory
{
    /// <summary>
    /// Manages the storage of role information for a Telerik.Cms.Web Management Interface in an Active Directory Catalog.
    /// </summary>
    public class TelerikADRoleProvider : RoleProvider
    {
        /// <summary>
        /// Role names returned by GetAllRoles and checked by RoleExists, filled once by
        /// SetGroupMaps and kept sorted. GetRolesForUser does not consult this list, so a user's
        /// roles may include groups that are not in it.
        /// </summary>
        List<string> groupMaps;
        string appName;
        /// <summary>
        /// LDAP path taken from the named connection string; every DirectoryEntry in the class
        /// binds to it.
        /// </summary>
        string connectionString;
        /// <summary>
        /// Bind credentials passed with every directory connection; userName and password are each
        /// limited to 255 characters.
        /// </summary>
        string userName;
        string password;
        int recursionDepth;
        /// <summary>
        /// Bind options chosen by SetAuthenticationType; Secure when nothing is configured.
        /// </summary>
        AuthenticationTypes authType;
        /// <summary>
        /// Search filters with a {0} placeholder that string.Format fills with an escaped user or
        /// role name; when not configured they take the defaults set in SetDefinitionFilters.
        /// </summary>
        string userSearchFilter;
        string roleSearchFilter;
        /// <summary>
        /// Filters used as written, with no placeholder: userDefinitionFilter tests that a member
        /// entry is a user, and groupDefinitionFilter selects every group when groupMaps is empty.
        /// </summary>
        string userDefinitionFilter;
        string groupDefinitionFilter;
        
        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="config"></param>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            if (String.IsNullOrEmpty(name))
            {
                name = "TelerikADRoleProvider";
            }
            // A missing or empty description is replaced by a localized default. The Remove comes
            // first because NameValueCollection.Add appends to an existing key instead of
            // replacing its value.
            if (String.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", Messages.RoleProviderForAD);
            }


            // The bind type must be set before SetGroupMaps, which may open a directory connection
            // that uses it.
            SetAuthenticationType(config["authenticationType"]);
            config.Remove("authenticationType");

            //Initialize the ApplicationName property.
            appName = config["applicationName"];
            if (String.IsNullOrEmpty(appName))
            {
                appName = SecUtility.GetDefaultAppName();
            }
            // Like the other attributes, the application name is capped at 255 characters, and a
            // longer value stops initialization.
            if (appName.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "applicationName", 255));
            }
            // Each consumed attribute is removed, so the check at the end sees only keys this
            // provider does not know.
            config.Remove("applicationName");


            string cstring = config["connectionStringName"];
            // Throws a ProviderException when no name is given, the section holds no connection
            // strings, or the name is not found, so a connection string is mandatory.
            SetConnectionString(cstring);
            config.Remove("connectionStringName");

            // Credentials are read before SetGroupMaps, which may bind with them.
            SetUserNameAndPassword(config);

            config.Remove("connectionUsername");
            config.Remove("connectionPassword");

            // Filters are set before SetGroupMaps, which uses groupDefinitionFilter when groupMaps
            // is not configured.
            SetDefinitionFilters(config);


            config.Remove("userSearchFilter");
            config.Remove("roleSearchFilter");
            config.Remove("userDefinitionFilter");
            config.Remove("groupDefinitionFilter");

            // Runs last among the helpers because the directory search it may perform needs the
            // connection, credentials, bind type and filters set above.
            SetGroupMaps(config);
            config.Remove("groupMaps");

            // Initialize the abstract base class.
            base.Initialize(name, config);

            // Any attribute still present after the removals and base initialization is unknown;
            // only the first such key is named in the exception.
            if (config.Count > 0)
            {
                string attribUnrecognized = config.GetKey(0);
                if (!String.IsNullOrEmpty(attribUnrecognized))
                {
                    throw new ProviderException(String.Format(Messages.ProviderUnrecognizedAttribute, attribUnrecognized));
                }
            }

        }

        //
        // RoleProvider methods
        //

        /// <summary>
        /// Gets a list of the roles that a specified user is in for the configured applicationName.
        /// </summary>
        /// <param name="user">The user to return a list of roles for.</param>
        /// <returns>A string array containing the names of all the roles that the specified user is in for the configured applicationName.</returns>
        public override string[] GetRolesForUser(string user)
        {
            
            // we need to trim the domain
            int index = user.IndexOf('\\');
            if (index != -1)
            {
                user = user.Substring(index + 1);
            }

            index = user.IndexOf('@');
            if (index != -1)
            {
                user = user.Substring(0, index);
            }

            DirectoryEntry de = new DirectoryEntry(connectionString, userName, password, authType);
            // The name is escaped before it goes into the {0} slot, so characters such as * or (
            // cannot change the structure of the filter.
            DirectorySearcher ds = new DirectorySearcher(de, string.Format(userSearchFilter, EscapeFilterValue(user)));
            List<string> roles = new List<string>();
            SearchResultCollection results = null;
            DirectoryEntry userEntry = null;
            try
            {
                results = ds.FindAll();
                // When no entry matches, an empty array is returned rather than an error; when
                // several match, only the first is used.
                if (results != null && results.Count > 0)
                {
                    userEntry = results[0].GetDirectoryEntry();
                    //Important: Need to refresh to load the computed attributes like tokenGroups in this case.
                    userEntry.RefreshCache(new string[] { "tokenGroups" });
                    // tokenGroups holds the binary SIDs of every security group the user belongs
                    // to, including groups reached through nesting; each SID is parsed from offset
                    // 0 of its byte array.
                    IdentityReferenceCollection irCol = new IdentityReferenceCollection(userEntry.Properties["tokenGroups"].Count);
                    foreach (byte[] tokenGroup in userEntry.Properties["tokenGroups"])
                    {
                        irCol.Add(new SecurityIdentifier(tokenGroup, 0));
                    }
                    // Translate resolves all SIDs to DOMAIN\name form in one call, and it throws
                    // IdentityNotMappedException if any SID cannot be resolved.
                    irCol = irCol.Translate(typeof(NTAccount));
                    foreach (IdentityReference account in irCol)
                    {
                        // The domain prefix is removed so that role names match plain group names:
                        // CORP\Editors becomes Editors, and a name without a backslash is kept
                        // whole.
                        int idx = account.Value.IndexOf('\\');
                        if (idx != -1)
                        {
                            roles.Add(account.Value.Remove(0, idx + 1));
                        }
                        else
                        {
                            roles.Add(account.Value);
                        }
                    }
                }
            }
            catch (InvalidOperationException ioe)
            {
                throw;
            }
            catch (COMException ce)
            {
                throw;
            }
            finally
            {
                // The result collection, the entries and the searcher hold unmanaged directory
                // resources, so they are disposed on every call, even when the lookup throws.
                if (results != null)
                {
                    results.Dispose();
                }
                if (userEntry != null)
                {
                    userEntry.Dispose();
                }
                ds.Dispose();
                de.Dispose();
            }

            return roles.ToArray();
        }

        /// <summary>
        /// Gets a list of all the roles for the configured applicationName.
        /// </summary>
        /// <returns>A string array containing the names of all the roles stored in the data source for the configured applicationName.</returns>
        public override string[] GetAllRoles()
        {
            // Returns a copy, so callers cannot change groupMaps; the order is the sort applied in
            // SetGroupMaps.
            return groupMaps.ToArray();
        }

        /// <summary>
        /// Gets a list of users in the specified role for the configured applicationName.
        /// </summary>
        /// <param name="roleName">The name of the role to get the list of users for.</param>
        /// <returns>A string array containing the names of all the users who are members of the specified role for the configured applicationName.</returns>
        public override string[] GetUsersInRole(string roleName)
        {
            List<string> users = new List<string>();

            DirectoryEntry de = new DirectoryEntry(connectionString, userName, password, authType);
            // The group is located with roleSearchFilter, and FindOne takes only the first match;
            // a role with no matching group yields an empty array.
            DirectorySearcher ds = new DirectorySearcher(de, string.Format(roleSearchFilter, EscapeFilterValue(roleName)));
            try
            {
                SearchResult result = ds.FindOne();
                if (result != null)
                {
                    // member holds the distinguished names of direct members only, and each one is
                    // bound separately with the same credentials and bind type.
                    foreach (var item in result.Properties["member"])
                    {
                        DirectoryEntry nestedEntry = null;
                        nestedEntry = new DirectoryEntry("LDAP://" + item, userName, password, authType);
                        DirectorySearcher searcher = new DirectorySearcher(nestedEntry);
                        // A separate search with userDefinitionFilter at each member's entry keeps
                        // only users. Members that are groups or computers are not listed, and the
                        // members of nested groups are not expanded.
                        searcher.Filter = userDefinitionFilter;
                        searcher.PropertiesToLoad.Add("sAMAccountName");
                        SearchResult res = searcher.FindOne();
                        if (res != null)
                        {
                            // A matching entry that has no sAMAccountName value is skipped instead
                            // of causing an error.
                            if (res.Properties["sAMAccountName"].Count > 0)
                            {
                                users.Add(res.Properties["sAMAccountName"][0].ToString());
                            }
                        }
                    }
         
                }

            }
            catch (InvalidOperationException ioe)
            {
                throw;
            }
            catch (COMException ce)
            {
                throw;
            }
            return users.ToArray();
        }


        /// <summary>
        /// Gets whether a specified user is in a specified role for the configured applicationName.
        /// </summary>
        /// <param name="user">The user name to search for.</param>
        /// <param name="roleName">The role to search in.</param>
        /// <returns>True if the specified user is in the specified role for the configured applicationName; otherwise, false.</returns>
        public override bool IsUserInRole(string user, string roleName)
        {

            if (String.IsNullOrEmpty(user))
            {
                throw new ArgumentNullException("userName");
            }
            // Both values are trimmed, and a value that is empty afterwards gives false without a
            // directory query.
            user = user.Trim();
            roleName = roleName.Trim();

            if ((user.Length < 1) || (roleName.Length < 1))
            {
                return false;
            }

            // Reuses GetRolesForUser, so every call makes a full directory lookup. The comparison
            // ignores case, so Editors matches EDITORS.
            foreach (string r in GetRolesForUser(user))
            {
                if (r.Equals(roleName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets whether a specified role exists in the data source for the configured applicationName.
        /// </summary>
        /// <param name="roleName">The name of the role to search for in the data source.</param>
        /// <returns>True if the specified role exists in the data source for the configured applicationName; otherwise, false.</returns>
        public override bool RoleExists(string roleName)
        {
            // Checks only the list built during Initialize, not the directory, and compares
            // lowercased names. An empty list or an empty or null role name gives false.
            if (groupMaps != null && groupMaps.Count > 0)
            {
                if (!String.IsNullOrEmpty(roleName))
                {
                    foreach (string role in groupMaps)
                    {
                        if (role.ToLower() == roleName.ToLower())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #region Properties

        public AuthenticationTypes AuthType
        {
            get
            {
                return authType;
            }

        }

        /// <summary>
        /// Exposes the bind credentials to derived classes, such as one that overrides
        /// SetGroupMaps.
        /// </summary>
        protected string ADUserName
        {
            get
            {
                return userName;
            }
        }
        protected string ADPassword
        {
            get
            {
                return password;
            }
        }
        /// <summary>
        /// Gets or sets the name of the application to store and retrieve role information for.
        /// </summary>
        /// <returns>The name of the application to store and retrieve role information for.</returns>
        public override string ApplicationName
        {
            get
            {
                return appName;
            }

            set
            {
                if (appName != value)
                {
                    appName = value;
                }
            }
        }

        public string UserSearchFilter 
        {
            get { return userSearchFilter; }		
        }

        public string RoleSearchFilter
        {
            get { return roleSearchFilter; }		
        }

        public string UserDefinitionFilter
        {
            get { return userDefinitionFilter; }		
        }

        public string GroupDefinitionFilter
        {
            get { return groupDefinitionFilter; }		
        }

        #endregion

        

        #region Init Helper Functions
                 
        /// <summary>
        /// Sets AD UserName Password
        /// </summary>
        /// <param name="config"></param>
        void SetUserNameAndPassword(NameValueCollection config)
        {
            this.userName = config["connectionUsername"];
            // Each credential may be left out (the entry then binds without it) and is capped at
            // 255 characters; a longer value stops initialization with a ProviderException.
            if (userName != null && userName.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "userName", 255));
            }

            this.password = config["connectionPassword"];
            if (password != null && password.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "password", 255));
            }
            
        }

        /// <summary>
        /// Initializes Group - Role mappings
        /// </summary>
        /// <param name="config"></param>        
        protected virtual void SetGroupMaps(NameValueCollection config)
        {
            // Virtual, so a derived provider can build the role list another way; it must leave
            // groupMaps non-null, because the Sort at the end and later calls such as GetAllRoles
            // use it.
            string groups = config["groupMaps"];
            // With no groupMaps attribute, every group that matches groupDefinitionFilter anywhere
            // under the connection path becomes a role, named by its sAMAccountName.
            if (String.IsNullOrEmpty(groups))
            {

                DirectoryEntry group = new DirectoryEntry(this.connectionString, this.userName, this.password, authType);
                DirectorySearcher ds = new DirectorySearcher(group);
                ds.Filter = groupDefinitionFilter;
                ds.SearchScope = SearchScope.Subtree;
                ds.PropertiesToLoad.Add("sAMAccountName");
                SearchResultCollection searchResults = null;
                try
                {
                    searchResults = ds.FindAll();
                    groupMaps = new List<string>();
                    foreach (SearchResult res in searchResults)
                    {
                        groupMaps.Add(res.Properties["sAMAccountName"][0].ToString());
                    }
                }
                catch (InvalidOperationException ioe)
                {
                    throw;
                }
                catch (COMException ce)
                {
                    throw;
                }
                finally
                {
                    // The result collection holds unmanaged search resources, so it is disposed
                    // even when enumeration throws.
                    if (searchResults != null)
                    {
                        searchResults.Dispose();
                    }
                }
            }
            else
            {
                // The 255-character limit applies to the whole configured list, not to each name.
                if (groups.Length > 255)
                {
                    throw new ProviderException(String.Format(Messages.ParameterTooLong, "groupMaps", 255));
                }
                // The comma-separated list is split, trimmed and cleared of empty items, so "
                // Editors, ,Admins " gives Editors and Admins; duplicate names are kept.
                string[] groupRolePairs = groups.Split(new char[] { ',' });
                groupMaps = new List<string>();
                foreach (string groupRolePair in groupRolePairs)
                {
                    if (!string.IsNullOrEmpty(groupRolePair.Trim()))
                    {
                        groupMaps.Add(groupRolePair.Trim());
                    }
                }
            }

            // Sorts with the default string comparer, so the example above is stored as Admins,
            // Editors.
            groupMaps.Sort();

        }
       
        /// <summary>
        /// Sets AD Connection string name
        /// </summary>
        /// <param name="connectionStringName"></param>
        protected void SetConnectionString(string connectionStringName)
        {
            if (!string.IsNullOrEmpty(connectionStringName))
            {
                // Opens the web configuration of the application root ("~/") to look up the named
                // connection string.
                System.Configuration.Configuration cfg = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~/");
                ConnectionStringsSection connSection = (ConnectionStringsSection)cfg.GetSection("connectionStrings");
                if (connSection.ConnectionStrings.Count > 0)
                {
                    if (connSection.ConnectionStrings[connectionStringName] != null)
                    {
                        this.connectionString = connSection.ConnectionStrings[connectionStringName].ConnectionString;
                    }
                    else
                    {
                        throw new ProviderException(Messages.InvalidConnectionStringName);
                    }

                }
                else
                {
                    throw new ProviderException(Messages.NoConnections);
                }
            }
            else
            {
                throw new ProviderException(Messages.ConnectionStringNameNotSpecified);
            }
        }

        private void SetAuthenticationType(string authenticationType)
        {
            // A missing value selects Secure, the same result as any unrecognized value below.
            if (string.IsNullOrEmpty(authenticationType))
            {
                authType = AuthenticationTypes.Secure;
                return;
            }
            if (authenticationType.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "applicationName", 255));
            }
            // Names match regardless of case, and only one option can be chosen. A combined value
            // such as secure,sealing matches no case and falls back to Secure.
            switch (authenticationType.ToLower())
            {
                case "none":
                    authType = AuthenticationTypes.None;
                    break;
                case "secure":
                    authType = AuthenticationTypes.Secure;
                    break;
                case "encryption":
                    authType = AuthenticationTypes.Encryption;
                    break;
                // SecureSocketsLayer and Encryption are the same flag value in
                // AuthenticationTypes, so both names select it.
                case "securesocketslayer":
                    authType = AuthenticationTypes.Encryption;
                    break;
                case "readonlyserver":
                    authType = AuthenticationTypes.ReadonlyServer;
                    break;
                case "anonymous":
                    authType = AuthenticationTypes.Anonymous;
                    break;
                case "fastbind":
                    authType = AuthenticationTypes.FastBind;
                    break;
                case "signing":
                    authType = AuthenticationTypes.Signing;
                    break;
                case "sealing":
                    authType = AuthenticationTypes.Sealing;
                    break;
                case "delegation":
                    authType = AuthenticationTypes.Delegation;
                    break;
                case "serverbind":
                    authType = AuthenticationTypes.ServerBind;
                    break;
                default:
                    authType = AuthenticationTypes.Secure;
                    break;
            }
        }

        void SetDefinitionFilters(NameValueCollection config)
        {
            // Each filter falls back to its default when absent and is capped at 255 characters.
            // The two search filters pass through string.Format, so a configured one needs a {0}
            // placeholder and must double any literal braces, or the lookup throws
            // FormatException.
            this.userSearchFilter = config["userSearchFilter"];
            if (string.IsNullOrEmpty(userSearchFilter))
            {
                userSearchFilter= "(&(sAMAccountType=805306368)(sAMAccountName={0}))";
            }
            if (userSearchFilter.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "userSearchFilter", 255));
            }

            this.roleSearchFilter = config["roleSearchFilter"];
            if (string.IsNullOrEmpty(roleSearchFilter))
            {
               roleSearchFilter= "(&(objectClass=group)(sAMAccountName={0}))";
            }
            if (roleSearchFilter.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "roleSearchFilter", 255));
            }

            // The two definition filters are used without formatting, so they need no placeholder.
            this.userDefinitionFilter = config["userDefinitionFilter"];
            if (string.IsNullOrEmpty(userDefinitionFilter))
            {
                userDefinitionFilter= "sAMAccountType=805306368";
            }
            if (userDefinitionFilter.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "userDefinitionFilter", 255));
            }

            this.groupDefinitionFilter = config["groupDefinitionFilter"];
            if (string.IsNullOrEmpty(groupDefinitionFilter))
            {
                groupDefinitionFilter = "(objectClass=group)";
            }
            if (groupDefinitionFilter.Length > 255)
            {
                throw new ProviderException(String.Format(Messages.ParameterTooLong, "groupDefinitionFilter", 255));
            }
                        
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter.
        /// </summary>
        /// <param name="value">The value to place in a filter.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeFilterValue(string value)
        {
            // A null value stays null, and string.Format writes a null argument as an empty
            // string.
            if (value == null)
            {
                return null;
            }
            StringBuilder builder = new StringBuilder(value.Length);
            // Each special character is replaced by a backslash and its two-digit hex code, one
            // character at a time, so an escape that was just inserted is never escaped again:
            // a*b(c) becomes a\2ab\28c\29.
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }
        #endregion
        
        #region Not implemented
        
        /// <summary>
        /// Adds the specified user names to the specified roles for the configured applicationName.
        /// </summary>
        /// <param name="usernames">A string array of user names to be added to the specified roles.</param>
        /// <param name="roleNames">A string array of the role names to add the specified user names to.</param>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException(Messages.MethodNotImplemented);
        }
        /// <summary>
        /// Removes the specified user names from the specified roles for the configured applicationName.
        /// </summary>
        /// <param name="usernames">A string array of user names to be removed from the specified roles.</param>
        /// <param name="roleNames">A string array of role names to remove the specified user names from.</param>
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException(Messages.MethodNotImplemented);

        }

        /// <summary>
        /// Adds a new role to the data source for the configured applicationName.
        /// </summary>
        /// <param name="roleName">The name of the role to create.</param>
        public override void CreateRole(string roleName)
        {
            throw new NotImplementedException(Messages.MethodNotImplemented);
        }
        /// <summary>
        /// Removes a role from the data source for the configured applicationName.
        /// </summary>
        /// <param name="roleName">The name of the role to delete.</param>
        /// <param name="throwOnPopulatedRole">If true, throw an exception if <paramref name="roleName"/> has one or more members and do not delete <paramref name="roleName"/>.</param>
        /// <returns>True if the role was successfully deleted; otherwise, false.</returns>
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotImplementedException(Messages.MethodNotImplemented);
        }
        /// <summary>
        /// Gets an array of user names in a role where the user name contains the specified user name to match.
        /// </summary>
        /// <param name="roleName">The role to search in.</param>
        /// <param name="usernameToMatch">The user name to search for.</param>
        /// <returns>A string array containing the names of all the users where the user name matches <paramref name="usernameToMatch"/> and the user is a member of the specified role.</returns>
        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException(Messages.MethodNotImplemented);
        }
        #endregion

    }
}
