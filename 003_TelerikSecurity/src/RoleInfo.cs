/*
 * Immutable pair of a role name and its number of assigned users, filled when the user manager
 * lists roles.
 */
namespace Telerik.Security
{
	/// <summary>
	/// Holds information about a Role.
	/// </summary>
	public class RoleInfo
	{
		string name;
		int assignedUsers;
		
		public RoleInfo(string name, int assignedUsers)
		{
			this.name = name;
			this.assignedUsers = assignedUsers;
		}
		
		public string Name
		{
			get { return name; }
		}
		
		public int AssignedUsers
		{
			get {return assignedUsers;}
		}
	}
}
