/*
 * Event data of the users controls: the provider chosen in the providers list, the worker object a page may
 * supply before RolesDataSource makes its own, and a selected role.
 */
using System;

namespace Telerik.Security.WebControls
{
    public class ProviderChangedEventArgs : EventArgs
    {
        private string providerName;

        public ProviderChangedEventArgs(string providerName)
        {
            this.providerName = providerName;
        }

        public string ProviderName
        {
            get { return providerName; }
        }
    }

    public class UsersDataSourceEventArgs : EventArgs
    {
        private UserManager objectInstance;

        public UserManager ObjectInstance
        {
            get { return objectInstance; }
            set { objectInstance = value; }
        }
    }

    public class RoleSelectedEventArgs : EventArgs
    {
    }
}
