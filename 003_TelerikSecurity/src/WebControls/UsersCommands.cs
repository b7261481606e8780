using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Web.UI;

namespace Telerik.Security.WebControls
{
    /// <summary>
    /// Represents a composite control that can display in a deck
    /// all the roles registered in the system. 
    /// Optionally this control can be used only for management role purposes.
    /// </summary>
    [Bindable(false)]
    [ToolboxData("<{0}:UsersCommands runat=server></{0}:UsersCommands>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class UsersCommands : CompositeControl, IUsersCommandPanel
    {
        #region Nested Classes

        /// <summary>
        /// ITemplate used by default for the <see cref="Telerik.Security.WebControls.UsersCommands"/> 
        /// when no alternative is specified or 
        /// when the specified custom template failed.
        /// </summary>
        private class DefaultLayoutTemplate : ITemplate
        {
            #region ITemplate Members

            /// <summary>
            /// Creates a control tree.
            /// </summary>
            /// <param name="container"></param>
            void ITemplate.InstantiateIn(Control container)
            {
            }

            #endregion
        }

        /// <summary>
        /// ITemplate that binds every RoleInfo to its role link 
        /// and provides the control for the items within the roles repeater.
        /// </summary>
        private class DefaultItemTemplate : ITemplate
        {
            #region ITemplate Members

            /// <summary>
            /// Builds the ItemsTemplate by creating a <i>span</i> control and illustrates that repeater item binding
            /// with LinkButton control and adds it as child to the span control.
            /// </summary>
            /// <param name="container"> The control (overridden CreateChildControls method of the UsersCommands) to contain the specified ITemplate object. </param>
            void ITemplate.InstantiateIn(Control container)
            {
                HtmlGenericControl span = new HtmlGenericControl("span");
                container.Controls.Add(span);

                LinkButton btn = new LinkButton();

                btn.CommandName = "Select";
                btn.DataBinding += new EventHandler(btn_DataBinding);

                span.Controls.Add(btn);
            }

            private void btn_DataBinding(object sender, EventArgs e)
            {
                LinkButton btn = (LinkButton)sender;
                RepeaterItem container = (RepeaterItem)btn.NamingContainer;
                RoleInfo roleInfo = (RoleInfo)container.DataItem;

				btn.Text = roleInfo.Name;
                btn.CommandArgument = roleInfo.Name;
            }

            #endregion
        }

        /// <summary>
        /// Represents an container for the layout for
        /// the <see cref="Telerik.Security.WebControls.UsersCommands"/> control.
        /// </summary>
        public class LayoutContainer : GenericContainer<UsersCommands>
        {
            #region Fields (6)

            private IButtonControl cmdAllUsers;
            private Repeater list;
            private IButtonControl cmdManageRoles;

            private AlphabetLinks alphabet;
            private IEditableTextControl roleName;
            private ListControl providersList;
            #endregion // Fields

            #region Constructors (1)

            /// <summary>
            /// Initializes a new container that search it's members in <paramref name="owner"/> container. 
            /// </summary>
            /// <param name="owner">Container to search for matching controls in.</param>
            public LayoutContainer(UsersCommands owner) : base(owner) { }

            #endregion // Constructors

            #region Properties (7)

            /// <summary>
            /// Gets a reference to a LinkButton that represents
            /// the all users operation.
            /// </summary>
            public IButtonControl AllUsers
            {
                get
                {
                    if (cmdAllUsers == null)
                    {
                        cmdAllUsers = (IButtonControl)FindControl(typeof(IButtonControl), "cmdAllUsers", false);
                    }

                    return cmdAllUsers;
                }
            }

            /// <summary>
            /// Gets a reference to the repeater that contains the list of all roles
            /// available in the system.
            /// </summary>
            public Repeater List
            {
                get
                {
                    if (list == null)
                    {
                        list = FindOptionalControl<Repeater>("rolesRepeater");
                    }

                    return list;
                }
            }

            /// <summary>
            /// Gets a reference to a LinkButton that represents
            /// the manage roles operation.
            /// </summary>
            public IButtonControl ManageRoles
            {
                get
                {
                    if (cmdManageRoles == null)
                    {
                        cmdManageRoles = (IButtonControl)FindControl(typeof(IButtonControl), "cmdManageRoles", false);
                    }

                    return cmdManageRoles;
                }
            }

            /// <summary>
            /// Gets a user provided RoleName TextBox that represents
            /// the new role name that the user will specify, used in the "CreateRole" operation.
            /// </summary>
            public IEditableTextControl RoleNameTextBox
            {
                get
                {
                    if (roleName == null)
                    {
                        roleName = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "RoleName", false);
                    }
                    return roleName;
                }
                set
                {
                    roleName = value;
                }
            }

            /// <summary>
            /// The the LinkButtonLetters control that contains
            /// the link buttons by which the filtration by letter 
            /// can be accomplished.
            /// </summary>
            public AlphabetLinks Alphabet
            {
                get
                {
                    if (alphabet == null)
                    {
                        alphabet = FindOptionalControl<AlphabetLinks>("alphabet");
                    }

                    return alphabet;
                }
            }

            /// <summary>
            /// Gets the providers list drop down, that will be filled with the
            /// available membership providers.
            /// </summary>
            public ListControl ProvidersList
            {
                get
                {
                    if (providersList == null)
                    {
                        providersList = FindOptionalControl<ListControl>("ProvidersList");
                    }
                    return providersList;
                }
            }


            #endregion // Properties
        }

        #endregion

        #region Events

        /// <summary>
        /// Represents an event with PostBack data for the <see cref="UsersCommands"/>.
        /// </summary>
        [Category("Action")]
        public event ProviderChangedEventHandler ProviderChanged
        {
            add
            {
                Events.AddHandler(EventProviderChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventProviderChanged, value);
            }
        }

        /// <summary>
        /// Represents an event with PostBack data for the <see cref="UsersCommands"/>.
        /// </summary>
        [Category("Action")]
        public event CommandEventHandler Command
        {
            add
            {
                EnsureChildControls();
                this.layoutContainer.Command += value;
            }
            remove
            {
                EnsureChildControls();
                this.layoutContainer.Command -= value;
            }
        }

        /// <summary>
        /// Represents an event with PostBack data for the <see cref="UsersCommands"/>.
        /// </summary>
        [Category("Action")]
        public event CommandEventHandler SpecialCommand
        {
            add
            {
                Events.AddHandler(EventSpecialCommand, value);
            }
            remove
            {
                Events.RemoveHandler(EventSpecialCommand, value);
            }
        }

        /// <summary>
        /// An event raised after <see cref="UsersCommands"/> instantiates a new
        /// DataSource object to be used in <see cref="Telerik.Security.WebControls.UsersCommands"/>.
        /// </summary>
        [Category("Data")]
        public event UsersDataSourceObjectEventHandler DataSourceCreating
        {
            add
            {
                EnsureChildControls();
                dataSource.ObjectCreating += value;
            }
            remove
            {
                this.EnsureChildControls();
                dataSource.ObjectCreating -= value;
            }
        }
        #endregion // Events

        #region Fields

        private static readonly object EventProviderChanged = new object();
        private static readonly object EventCommand = new object();
        private static readonly object EventSpecialCommand = new object();
        private LayoutContainer layoutContainer;
        private ITemplate layoutTemplate;
        private UserManager manager;
        private RolesDataSource dataSource;

        #endregion // Fields

        /// <summary>
        /// Re-binds the data to all controls on the page.
        /// </summary>
        public void Refresh()
        {
            EnsureChildControls();

            if (layoutContainer.List != null)
                layoutContainer.List.DataBind();
        }

        /// <summary>
        /// Contains the method that raises the <see cref="ProviderChanged"/>.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnProviderChanged(ProviderChangedEventArgs e)
        {
            ProviderChangedEventHandler handler = (ProviderChangedEventHandler)Events[EventProviderChanged];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Contains the method that raises the <see cref="Command"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[EventCommand];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Contains the method that raises the <see cref="SpecialCommand"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSpecialCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[EventSpecialCommand];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the template that defines the layout of the control.
        /// </summary>
        [
        Browsable(false),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        TemplateContainer(typeof(UsersCommands))
        ]
        public ITemplate LayoutTemplate
        {
            get
            {
                return layoutTemplate;
            }
            set
            {
                layoutTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to screen file in which the layout has
        /// been specified, or which to use.
        /// </summary>
        public string LayoutTemplatePath
        {
            get 
            {
                object state = ViewState["LayoutTemplatePath"];

                if (!string.IsNullOrEmpty(state as string))
                {
                    return (string)state;
                }

                return string.Empty;
            }
            set 
            {
                ViewState["LayoutTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Gets a reference to the main container of the control layout.
        /// </summary>
        public LayoutContainer Container
        {
            get 
            {
                return layoutContainer;
            }
            set 
            {
                layoutContainer = value;
            }
        }

        #region Overrides

        /// <summary>
        /// Gets the HTML tag to be rendered as a container for the control.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Instantiates the template inside a new <see cref="LayoutContainer"/> and then 
        /// binds the containers children controls.
        /// </summary>
        /// <seealso cref="LayoutContainer"/>
        protected override void CreateChildControls()
        {
            // Create the container.
            layoutContainer = new LayoutContainer(this);

            // Instantiate the template or get the default one (possibly specified in the screen template for this control).
            if (layoutTemplate == null && Page != null)
            {
                string path = LayoutTemplatePath;

                if (!string.IsNullOrEmpty(path) && File.Exists(Page.MapPath(path)))
                {
                    layoutTemplate = Page.LoadTemplate(path);
                }
                else
                {
                    layoutTemplate = new DefaultLayoutTemplate();
                }
            }
            layoutTemplate.InstantiateIn(layoutContainer);

            // Handle initialization of other semi-necessary-but-optional controls.
            this.dataSource = new RolesDataSource();
            dataSource.ID = "rolesDataSource";

            Controls.Add(dataSource);

            if (layoutContainer.Alphabet != null)
            {
                layoutContainer.Alphabet.LetterCommand += new CommandEventHandler(Alphabet_LetterCommand);
            }

            // commands
            layoutContainer.Command += new CommandEventHandler(layoutContainer_Command);

            Repeater rolesRepeater = layoutContainer.List;
            if (rolesRepeater != null)
            {
                if (rolesRepeater.ItemTemplate == null)
                {
                    rolesRepeater.ItemTemplate = new DefaultItemTemplate();
                }
                rolesRepeater.DataSourceID = dataSource.ID;
                rolesRepeater.ItemCommand += new RepeaterCommandEventHandler(repeater_ItemCommand);
            }

            if (layoutContainer.AllUsers is LinkButton)
            {
                /*
                 * The initial state for the UsersCommands is
                 * when we can see all users, so we set the "sel" CssClass
                 * the the AlUsers LinkButton.
                 * */
                ((LinkButton)layoutContainer.AllUsers).CssClass = "sel";
            }

            // Providers dropdown

            if (layoutContainer.ProvidersList != null)
            {
                SetProviderDropDown((DropDownList)layoutContainer.ProvidersList);

                layoutContainer.ProvidersList.SelectedIndexChanged += new EventHandler(ProvidersList_SelectedIndexChanged);
            }            
            
            this.Controls.Add(layoutContainer);
        }

        private void ProvidersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnProviderChanged(new ProviderChangedEventArgs(layoutContainer.ProvidersList.SelectedValue));
        }

        private void SetProviderDropDown(DropDownList list)
        {
            List<string> currentProviders = new List<string>();

            MembershipProviderCollection providers = Membership.Providers;

            foreach (MembershipProvider provider in providers)
            {
                if (!string.IsNullOrEmpty(provider.Name))
                {
                    currentProviders.Add(provider.Name);
                }
            }

            list.DataSource = currentProviders;
            list.DataBind();
        }

        /// <summary>
        /// Handles the special command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layoutContainer_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "CreateRole":
                    /*
                     * Respond to create new role operation.
                     * This operation is used for checkingif the name 
                     * specified by the user conflicts with the ones existing 
                     * in the database.
                     * */
                    IEditableTextControl roleTextBox = layoutContainer.RoleNameTextBox;
                    if (roleTextBox != null && !string.IsNullOrEmpty(roleTextBox.Text.Trim()))
                    {
                        CommandEventArgs args = new CommandEventArgs("CreateRole", roleTextBox.Text.Trim());
                        this.OnSpecialCommand(args);

                        roleTextBox.Text = string.Empty;

                        return;
                    }
                    break;
                case "AllUsers":
                    ChangeCommandPanelCssClass(true, false, false, false, null, null);
                    break;
                case "ManageRoles":
                    ChangeCommandPanelCssClass(false, false, false, true, null, null);
                    break;
            }
        }

        private void Alphabet_LetterCommand(object sender, CommandEventArgs e)
        {
            ChangeCommandPanelCssClass(false, false, true, false, null, e);

            CommandEventArgs args = new CommandEventArgs("SearchByLetter", e.CommandArgument);
            this.OnSpecialCommand(args);
        }

        private void repeater_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            ChangeCommandPanelCssClass(false, true, false, false, e, null);

            // Roles selection
            this.OnSpecialCommand(e);
        }

        /// <summary>
        /// Creates the visual affect for the links (link buttons) that the user has clicked.
        /// </summary>
        /// <param name="setAllUsersCss">If set to type bool(act like boolean), set the specific css to the LinkButton, If not, nullify</param>
        /// <param name="setRepeaterCss">If set to type bool(act like boolean), set the specific css to the LinkButton, If not, nullify</param>
        /// <param name="repeaterEventArgs">The event arguments that we have received in time of the repeater command topping</param>
        /// <param name="setLetterCss">If set to type bool(act like boolean), set the specific css to the LinkButton, If not, nullify</param>
        /// <param name="commandEventArgs">The event arguments that we have received in time of the letter command topping</param>
        private void ChangeCommandPanelCssClass(bool setAllUsersCss, bool setRepeaterCss, bool setLetterCss, 
                                                bool setManageRolesCss, RepeaterCommandEventArgs repeaterEventArgs, 
                                                CommandEventArgs commandEventArgs)
        {
            /*
             * Deside if we should clear the AllUsers LinkButton css or we should set something up to it.
             * */
            if (layoutContainer.AllUsers is LinkButton)
            {
                if (setAllUsersCss)
                {
                    ((LinkButton)layoutContainer.AllUsers).CssClass = "sel";
                }
                else
                {
                    ((LinkButton)layoutContainer.AllUsers).CssClass = "";
                }
            }

            /*
             * Deside if we should clear the RoleName LinkButton css or we should set something up to it.
             * */
            if (layoutContainer.List != null)
            {
                foreach (RepeaterItem item in layoutContainer.List.Items)
                {
                    LinkButton roleLink = item.FindControl("roleLink") as LinkButton;
                    if (roleLink == null)
                    {
                        continue;
                    }

                    if (setRepeaterCss)
                    {
                        if (item.ItemIndex == repeaterEventArgs.Item.ItemIndex)
                        {
                            roleLink.CssClass = "sel";
                        }
                        else
                        {
                            roleLink.CssClass = "";
                        }
                    }
                    else
                    {
                        roleLink.CssClass = "";
                    }
                }
            }

            if (layoutContainer.ManageRoles is LinkButton)
            {
                if (setManageRolesCss)
                {
                    ((LinkButton)layoutContainer.ManageRoles).CssClass = "sel";
                }
                else
                {
                    ((LinkButton)layoutContainer.ManageRoles).CssClass = "";
                }
            }

            /*
             * Deside if we should clear the Letters LinkButton css or we should set something up to it.
             * */
            if (layoutContainer.Alphabet != null)
            {
                foreach (HtmlGenericControl control in layoutContainer.Alphabet.Controls)
                {
                    LinkButton btn = control.Controls[0] as LinkButton;

                    if (setLetterCss)
                    {
                        if (btn.CommandArgument == commandEventArgs.CommandArgument.ToString())
                        {
                            btn.CssClass = "sel";
                        }
                        else
                        {
                            btn.CssClass = "";
                        }
                    }
                    else
                    {
                        btn.CssClass = "";
                    }
                }
            }
        }
        #endregion // Overrides
    }
}
