/*
 * One role entry of the telerik/security section: <add name="..." permission="Unrestricted|None" />.
 */
using System.Configuration;
using System.Security.Permissions;

namespace Telerik.Security.Configuration
{
    public sealed class RoleSettings : ConfigurationElement
    {
        /// <summary>
        /// Key and required: loading the section fails for an entry that has no name attribute.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        /// <summary>
        /// An entry without a permission attribute reads as None; any text given must parse as a
        /// PermissionState name.
        /// </summary>
        [ConfigurationProperty("permission", DefaultValue = PermissionState.None)]
        public PermissionState Permission
        {
            get { return (PermissionState)this["permission"]; }
        }
    }
}
