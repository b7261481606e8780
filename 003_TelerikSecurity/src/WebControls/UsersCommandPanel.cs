using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// Represents the method that will handle the ProviderChanged event.
	/// </summary>

	public delegate void ProviderChangedEventHandler(object source, ProviderChangedEventArgs e);

	/// <summary>
	/// Represents the method that is called when a datasource key is needed in the <see cref="UsersCommandPanel"/> action controls.
	/// </summary>
	public delegate void UsersDataSourceObjectEventHandler(Object sender, UsersDataSourceEventArgs e);

	public delegate void RoleCreatedEventHandler(object sender, GlobalPermissionsEventArgs e);

	/// <summary>
	/// Use this enumeration to determine the meaning of the filter input box when the action command is 
	/// <see cref="UsersCommandPanel.CommandFilterByUserName"/>, <see cref="UsersCommandPanel.CommandFilterByEmail"/>
	/// and <see cref="UsersCommandPanel.CommandFilterByRoles"/>.
	/// </summary>
	public enum UsersFilterType
	{
		/// <summary>
		/// This constant represents an action that does not filter users
		/// </summary>
		All,
		/// <summary>
		/// This constant represents an action that filters users by the UserName
		/// </summary>
		ByUserName,
		/// <summary>
		/// This constant represents an action that filters users by the UserEmail
		/// </summary>
		ByEmail,
		/// <summary>
		/// This constant represents an action that filters users by the Role
		/// </summary>
		ByRole,
		/// <summary>
		/// This constant represents an action that filters users by the Profile
		/// </summary>
		ByProfile
	}

}


namespace Telerik.Security.WebControls
{
    public delegate void UsersDataSourceStatusEventHandler(object sender, UsersDataSourceStatusEventArgs e);

    public delegate void ActionCancelEventHandler(object source, ActionCancelEventArgs e);

}
