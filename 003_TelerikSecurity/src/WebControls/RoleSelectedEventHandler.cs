namespace Telerik.Security.WebControls
{

    /// <summary>
    /// Represents the method that handles a <see cref="RoleSelected"/> event received when the user interface 
    /// enables changeing a selected role.
    /// </summary>
    public delegate void RoleSelectedEventHandler(object source, RoleSelectedEventArgs e);
}
