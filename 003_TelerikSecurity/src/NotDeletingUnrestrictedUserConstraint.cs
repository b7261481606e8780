/*
 * Vetoes deleting a user who belongs to any role that the configuration marks unrestricted. Eval
 * asks the role provider for the user's roles and returns false at the first unrestricted one. A
 * user with no roles, or with only unconfigured or restricted roles, may be deleted.
 */
using System.Security.Permissions;
using System.Web.Security;
using Telerik.Security.Configuration;
using Telerik.Security.Resources;
using Telerik.Utilities;

namespace Telerik.Security
{
	public class NotDeletingUnrestrictedUserConstraint : IConstraint
	{
		private RoleProvider manager;
		private string username;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		public NotDeletingUnrestrictedUserConstraint(string username, RoleProvider manager) 
		{
			this.manager = manager;
			this.username = username;
		}
	
		#region IConstraint Members

		public bool Eval()
		{
			string[] roles = manager.GetRolesForUser(username);
			foreach (string roleName in roles)
			{
				RoleSettings roleSettings = ConfigHelper.Handler.Roles[roleName];
				if (roleSettings != null && roleSettings.Permission == PermissionState.Unrestricted)
				{
					return false;
				}
			}
			return true;
		}

		public string Message
		{
			get {return Messages.NotDeletingUnrestrictedUserMsg;}
		}
		#endregion
	}
}
