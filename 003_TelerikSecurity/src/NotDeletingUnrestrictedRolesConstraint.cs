/*
 * Vetoes deleting a role that the configuration marks unrestricted, looked up by its lowercased name as
 * ConfigHelper.IsRoleUnrestricted does. Eval allows deletion when the
 * role has no configured settings or has a restricted permission, and it reads only the
 * configuration, not the provider.
 */
using System.Security.Permissions;
using System.Web.Security;
using Telerik.Security.Configuration;
using Telerik.Security.Resources;
using Telerik.Utilities;

namespace Telerik.Security {
	class NotDeletingUnrestrictedRolesConstraint : IConstraint
	{
		public NotDeletingUnrestrictedRolesConstraint(string roleName, RoleProvider manager) 
		{
			this.roleName = roleName;
			this.manager = manager;
		}
	
		#region IConstraint Members
		public virtual bool Eval()
		{
			RoleSettings roleSettings = ConfigHelper.Handler.Roles[roleName.ToLower()];
			
			return roleSettings == null || roleSettings.Permission != PermissionState.Unrestricted;
		}

		public string Message
		{
			get {return Messages.NotDeletingUnrestictedRoleMsg;}
		}

		private string roleName;
		private RoleProvider manager;
		#endregion
	}
}
