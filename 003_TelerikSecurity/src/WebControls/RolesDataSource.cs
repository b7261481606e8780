/*
 * Data source of the roles list: each item is a RoleInfo (name and number of users) from UserManager.GetRoles.
 * ObjectCreating is raised before the UserManager is made, so a page may hand in its own.
 */
using System.Collections;
using System.Web.UI;

namespace Telerik.Security.WebControls
{
    public class RolesDataSource : DataSourceControl
    {
        private static readonly object EventObjectCreating = new object();

        public event UsersDataSourceObjectEventHandler ObjectCreating
        {
            add { Events.AddHandler(EventObjectCreating, value); }
            remove { Events.RemoveHandler(EventObjectCreating, value); }
        }

        protected override DataSourceView GetView(string viewName)
        {
            return new RolesView(this);
        }

        protected override ICollection GetViewNames()
        {
            return new string[] { "DefaultView" };
        }

        private class RolesView : DataSourceView
        {
            private RolesDataSource owner;

            public RolesView(RolesDataSource owner) : base(owner, "DefaultView")
            {
                this.owner = owner;
            }

            protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
            {
                UsersDataSourceEventArgs e = new UsersDataSourceEventArgs();
                UsersDataSourceObjectEventHandler handler = (UsersDataSourceObjectEventHandler)owner.Events[EventObjectCreating];
                if (handler != null)
                    handler(owner, e);
                return (e.ObjectInstance ?? new UserManager()).GetRoles();
            }
        }
    }
}
