using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{

    /// <summary>
    /// Represents a WEb control that may contain controls for managing users.
    /// </summary>
    public interface IUsersControlPanel
    {
        UserManager Manager { get; }
    }

    public interface IUsersCommandPanel
    {

        event ProviderChangedEventHandler ProviderChanged;

        event UsersDataSourceObjectEventHandler DataSourceCreating;

        event CommandEventHandler Command;

        event CommandEventHandler SpecialCommand;

        void Refresh();
    }
}
