/*
 * Event data holding a role, the name of a role provider and a global permissions value for that
 * role. All three are set by the constructor and stay writable, so a handler can change them and
 * the code that raised the event can read the new values back from the same object.
 */
using System;
using Telerik.Security;

namespace Telerik.Security.WebControls
{
   public class GlobalPermissionsEventArgs: EventArgs
    {
       private string roleProviderName;
       /// <summary>
       /// Stored exactly as passed in, with no check on its range.
       /// </summary>
       private int globalPermissions;
       private string role;

       public GlobalPermissionsEventArgs(string roleProviderName, int globalPermissions, string role)
       {
           this.roleProviderName = roleProviderName;
           this.globalPermissions = globalPermissions;
           this.role = role;
       }

       public int GlobalPermissions
       {
           get
           {
               return globalPermissions;
           }
           set
           {
               globalPermissions = value;
           }
       }

       public string RoleProviderName
       {
           get
           {
               return roleProviderName;
           }
           set
           {
               roleProviderName = value;
           }
       }

       public string Role
       {
           get
           {
               return role;
           }
           set 
           {
               role = value;
           }
       }
    }
}
