/*
 * Vetoes removing a user from a role when the configuration marks that role unrestricted and the
 * user is its only member. Eval returns false only in that case; a role with no settings or a
 * restricted permission always allows removal.
 */
using System;
using System.Security.Permissions;
using System.Web.Security;
using Telerik.Security.Configuration;
using Telerik.Security.Resources;
using Telerik.Utilities;

namespace Telerik.Security
{
	public class NotRemovingLastUnrestrictedUserConstraint : IConstraint
	{
		private RoleProvider manager;
		private string username;
		private string role;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		public NotRemovingLastUnrestrictedUserConstraint(string username, string role, RoleProvider manager) 
		{
			this.manager = manager;
			this.username = username;
			this.role = role;
		}
	
		#region IConstraint Members

		public bool Eval()
		{
			RoleSettings roleSettings = ConfigHelper.Handler.Roles[role];
			if (roleSettings != null && roleSettings.Permission == PermissionState.Unrestricted)
			{
				string[] users = manager.GetUsersInRole(role);
				// Names are compared case-sensitively, so the sole member counts as found only on
				// an exact match.
				if (users.Length == 1 && users[0].Equals(username))
				{
					return false;
				}
			}
			return true;
		}

		public string Message
		{
			get {return Messages.NotRemovingLastUnrestrictedUserMsg;}
		}
		#endregion
	}
}
