using System.Collections.Generic;

namespace Telerik.Security
{

    /// <summary>
    /// Contains access permissions.
    /// </summary>
	[System.Obsolete("Use Telerik.Permissions.IAccessPermission instead.")]
    public interface IAccessPermission
    {
        /// <summary>
        /// Gets or sets the secured object to which this access permission entry refers.
        /// </summary>
		/// <value>Gets or sets the secured object to which this access permission entry refers.</value>
		ISecured Parent { get; set; }

        /// <summary>
        /// Gets or sets the role to which this permissions refer.
        /// </summary>
		/// <value>Gets or sets the role to which this permissions refer.</value>
        string Role { get; set; }

        /// <summary>
        /// Gets or sets a bitwise combination of permissions that are granted to the specified <see cref="Role"/> when accessing current object.
        /// </summary>
		/// <value>Gets or sets a bitwise combination of permissions that are granted to the specified <see cref="Role"/> when accessing current object.</value>
		int Grant { get; set; }

        /// <summary>
        /// Gets or sets a bitwise combination of permissions that are denied to the specified <see cref="Role"/> when accessing current object.
        /// </summary>
		/// <value>Gets or sets a bitwise combination of permissions that are denied to the specified <see cref="Role"/> when accessing current object.</value>
		int Deny { get; set; }
    }

    /// <summary>
    /// Provides support for handling permissions and ownership information.
    /// </summary>
    public interface ISecured
    {
        /// <summary>
        /// Gets or sets value indicating whether this instance inherits security settings and ownership properties from its parent.
        /// </summary>
        /// <value>Gets or sets value indicating whether this instance inherits security settings and ownership properties from its parent.</value>
        bool InheritsPermissions { get; set; }

        /// <summary>
        /// Returns the permissions description for the first specified <paramref name="roles"/>, 
        /// which has access permission information. 
        /// If none of the specified roles have access permissions to this object then this method returns <b>null</b>. 
        /// </summary>
        /// <param name="roles">List of roles in order of increased weight used when computing permissions.</param>
        AccessPermission GetPermission(params string[] roles);
        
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
        /// <value>The dictionary, mapping all properties for this instance.</value>
		IDictionary<string, AccessPermission> Permissions { get; }
    }

    /// <summary>
    /// Provides support for accessing security entries from within the securable object.
    /// </summary>
    public interface ISecuredModule
    {
        ISecured SecuredObject { get; }

        string[] GetRights();
    }

    /// <summary>
    /// Provides generic support for handling permissions and ownership information.
    /// </summary>
	/// <typeparam name="T">The type of the access permissions that this instance supports.</typeparam>
    public interface ISecured<T>: ISecured
        where T: IAccessPermission, new()
    {
        /// <summary>
        /// Gets the parent instance that this instance inherits permissions from.
        /// </summary>
        /// <value>The parent instance that this instance inherits permissions from.</value>
        ISecured<T> Parent { get; }
    }
}
