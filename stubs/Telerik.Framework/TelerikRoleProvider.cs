// Stands in for the host's role provider (Telerik.DataAccess.AspnetProviders), which serves the example's roles:
// roles and their members kept in memory, names compared ignoring case, % as the wildcard of FindUsersInRole.
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace Telerik.DataAccess.AspnetProviders
{
    public class TelerikRoleProvider : RoleProvider
    {
        private Dictionary<string, List<string>> roles = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public override string ApplicationName { get; set; }

        // The roles the host's store already holds: the provider's "roles" attribute, comma-separated.
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            foreach (string role in (config["roles"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                roles[role.Trim()] = new List<string>();
            config.Remove("roles");
            base.Initialize(name, config);
        }

        public override void CreateRole(string roleName)
        {
            lock (roles)
            {
                if (roles.ContainsKey(roleName))
                    throw new ProviderException("Role " + roleName + " already exists.");
                roles.Add(roleName, new List<string>());
            }
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            lock (roles)
            {
                if (throwOnPopulatedRole && Members(roleName).Length > 0)
                    throw new ProviderException("Role " + roleName + " has members.");
                return roles.Remove(roleName);
            }
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            lock (roles)
                foreach (string role in roleNames)
                    foreach (string user in usernames)
                    {
                        if (!roles.ContainsKey(role))
                            throw new ProviderException("Role " + role + " does not exist.");
                        if (!IsUserInRole(user, role))
                            roles[role].Add(user);
                    }
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            lock (roles)
                foreach (string role in roleNames)
                    if (roles.ContainsKey(role))
                        roles[role].RemoveAll(u => usernames.Contains(u, StringComparer.OrdinalIgnoreCase));
        }

        public override string[] GetAllRoles()
        {
            lock (roles)
                return roles.Keys.ToArray();
        }

        public override string[] GetRolesForUser(string username)
        {
            lock (roles)
                return roles.Keys.Where(r => IsUserInRole(username, r)).ToArray();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            lock (roles)
                return Members(roleName);
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            lock (roles)
                return Members(roleName).Contains(username, StringComparer.OrdinalIgnoreCase);
        }

        public override bool RoleExists(string roleName)
        {
            lock (roles)
                return roles.ContainsKey(roleName);
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            Regex like = new Regex("^" + Regex.Escape(usernameToMatch).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
            return GetUsersInRole(roleName).Where(u => like.IsMatch(u)).ToArray();
        }

        private string[] Members(string roleName)
        {
            List<string> members;
            return roles.TryGetValue(roleName, out members) ? members.ToArray() : new string[0];
        }
    }
}
