/*
 * Gives static access to the telerik/security configuration section, read once when the class is
 * first used, and answers whether a role is configured with unrestricted permission.
 */
using System;
using System.Configuration;
using System.Security.Permissions;

namespace Telerik.Security.Configuration
{
    /// <summary>
    /// Provide access to configuration information for Telerik.Security.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Read during type initialization and kept for the life of the application domain.
        /// </summary>
        static SectionHandler handler = (SectionHandler)ConfigurationManager.GetSection("telerik/security");

        /// <summary>
        /// Gets the <see cref="SectionHandler"/> of the current telerik/security configuration section.
        /// </summary>
        public static SectionHandler Handler
        {
            get { return ConfigHelper.handler; }
        }

        /// <summary>
        /// Checks whether a given role is configured to have no restrictions.
        /// </summary>
        /// <param name="role">The role name to check.</param>
        /// <returns><b>true</b> if the role is allowed unrestricted permissions; otherwise <b>false</b>.</returns>
        public static bool IsRoleUnrestricted(string role)
        {
            // The lookup uses the lowercased role name. A role with no entry, or with any
            // permission other than Unrestricted, gives false.
            RoleSettings set = ConfigHelper.Handler.Roles[role.ToLower()];
            return set != null && set.Permission == PermissionState.Unrestricted;
        }
    }
}
