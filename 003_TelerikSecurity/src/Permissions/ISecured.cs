using System;
using System.Collections.Generic;

namespace Telerik.Security.Permissions
{

    /// <summary>
    /// Contains access permissions.
    /// </summary>
    public interface IAccessPermission
    {
        /// <summary>
        /// Gets or sets the secured object to which this access permission entry refers.
        /// </summary>
        Guid ObjectID { get; set; }

        /// <summary>
        /// Gets or sets the role to which this permissions refer.
        /// </summary>
        string Role { get; set; }

        /// <summary>
        /// Gets or sets a bitwise combination of permissions that are granted to the specified <see cref="Role"/> when accessing current object.
        /// </summary>
        int Grant { get; set; }

        /// <summary>
        /// Gets or sets a bitwise combination of permissions that are denied to the specified <see cref="Role"/> when accessing current object.
        /// </summary>
        int Deny { get; set; }
    }

    /// <summary>
    /// Provides support for handling permissions and ownership information.
    /// </summary>
    public interface ISecured
    {
        Guid ID { get; }

        string SecurityProviderName { get; }

        /// <summary>
        /// Gets or sets value indicating whether this instance inherits security settings and
        /// ownership properties from its parent.
        /// </summary>
        bool InheritsPermissions { get; set; }

        /// <summary>
        /// Returns the permissions description for the first specified <paramref name="roles"/>, 
        /// which has access permission information. 
        /// If none of the specified roles have access permissions to this object then this method returns <b>null</b>. 
        /// </summary>
        /// <param name="roles">List of roles in order of increased weight used when computing permissions.</param>
        ApplicationPermission GetPermission(params string[] roles);

        /// <summary>
        /// Sets the security permissions for the specified <paramref name="roles"/>.
        /// </summary>
        /// <param name="grant">Granted actions.</param>
        /// <param name="deny">denied actions.</param>
        /// <param name="roles">Roles to which permissions apply..</param>
        void SetPermissions(int grant, int deny, params string[] roles);

        /// <summary>
        /// Gets the dictionary, mapping all properties for this instance.
        /// </summary>
        IDictionary<string, ApplicationPermission> Permissions { get; }

        /// <summary>
        /// Gets the parent instance that this instance inherits permissions from.
        /// </summary>
        ISecured Parent { get; set; }

        Rights GetRights();
    }

    public interface ISecuredModule
    {
        ISecured SecurityRoot { get; }

        System.Collections.Generic.IDictionary<string, ISecured> SecurityRoots { get; }
    }

    /// <summary>
    /// Provides support for handling object ownership.
    /// </summary>
    public interface IOwnership
    {
        /// <summary>
        /// Gets or sets the owner user name.
        /// </summary>
        /// <value>Gets or sets the owner user name.</value>
        string Owner { get; set; }
    }
}
