// Stands in for small parts of the host's web framework: AlphabetLinks (Telerik.Cms.Web.UI), a row of letter links
// raising LetterCommand; ControlUtils.GetTemplate (Telerik.Framework.Web), a template from a user control file or
// the given default; MonitorChanges, SecurityManager and SecurityProvider (Telerik.Framework); the module base class
// WebModule; and SecUtility (Telerik.Secutity.Utilities).
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
    public class AlphabetLinks : CompositeControl
    {
        private static readonly object EventLetterCommand = new object();

        public event CommandEventHandler LetterCommand
        {
            add { Events.AddHandler(EventLetterCommand, value); }
            remove { Events.RemoveHandler(EventLetterCommand, value); }
        }

        protected override void CreateChildControls()
        {
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                HtmlGenericControl span = new HtmlGenericControl("span");
                LinkButton link = new LinkButton();
                link.ID = "letter" + letter;
                link.Text = link.CommandArgument = letter.ToString();
                link.Command += delegate(object sender, CommandEventArgs e)
                {
                    CommandEventHandler handler = (CommandEventHandler)Events[EventLetterCommand];
                    if (handler != null)
                        handler(this, e);
                };
                span.Controls.Add(link);
                Controls.Add(span);
            }
        }
    }
}

namespace Telerik.Framework.Web
{
    public static class ControlUtils
    {
        public static ITemplate GetTemplate<T>(string url) where T : ITemplate, new()
        {
            if (String.IsNullOrEmpty(url))
                return new T();
            return ((Page)HttpContext.Current.Handler).LoadTemplate(url);
        }
    }
}

namespace Telerik.Framework
{
    public static class MonitorChanges
    {
        // The host warns of unsaved changes when a user leaves a page; there is no such script here, so no button
        // needs to be let through it.
        public static void BypassButtons(IButtonControl button)
        {
        }
    }

    public static class SecurityManager
    {
        public static readonly SecurityProviders Providers = new SecurityProviders();
    }

    public class SecurityProviders
    {
        public SecurityProvider this[string name]
        {
            get { return new SecurityProvider(name); }
        }
    }

    // A security provider of the host names the role provider whose roles an object is secured for.
    public class SecurityProvider
    {
        private string name;

        public SecurityProvider(string name)
        {
            this.name = name;
        }

        public RoleProvider RoleProvider
        {
            get { return (String.IsNullOrEmpty(name) ? null : Roles.Providers[name]) ?? Roles.Provider; }
        }
    }
}

namespace Telerik
{
    public class WebModule
    {
    }
}

namespace Telerik.Secutity.Utilities
{
    public static class SecUtility
    {
        public static string GetDefaultAppName()
        {
            string path = HostingEnvironment.ApplicationVirtualPath;
            return String.IsNullOrEmpty(path) ? "/" : path;
        }
    }
}
