/*
 * Renders one permission editor for a list of secured services: a role drop-down, an Allow and a
 * Deny checkbox for each item that has a service name, and a Save button. The build takes the
 * roles from the first item's security provider plus "everyone". It checks each pair of boxes from
 * that item's grant and deny masks for the selected role, using the item's first right as the bits
 * to test. Save is enabled unless the role is unrestricted on every item. Saving raises the
 * cancelable Updating event, writes one grant and one deny value per service for the selected
 * role, then raises Updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Framework;
using Telerik.Security;
using Telerik.Security.Permissions;
using Telerik.Security.Resources;
using telerikSecurity = Telerik.Security;
using Telerik.Cms.Web.UI;

namespace Telerik.Security.WebControls {
    using ISecured = Telerik.Security.Permissions.ISecured;
    public class ServicesPermissionSet : CompositeControl {

        /// <summary>
        /// Stays null when Items is null or empty, since no build happens then; OnPreRender checks
        /// for this.
        /// </summary>
        private Container container;
        private ITemplate itemTemplate;
        private string providerName;
        private string selectedRole;
        private string itemType;
        /// <summary>
        /// Services to edit. Entries that do not implement IServiceName get no checkboxes and are
        /// not saved, but they still count toward the unrestricted flag. The list is not kept in
        /// control state, so it must be assigned on each request.
        /// </summary>
        private IList<ISecured> items;
        /// <summary>
        /// True only when the selected role is unrestricted on every item, because the build ANDs
        /// it across all of them.
        /// </summary>
        private bool unrestricted;

        private static object EventUpdatingKey = new object();
        private static object EventUpdatedKey = new object();

        [Category("Behavior")]
        [DefaultValue(true)]
        public virtual bool AllowSelectRole {
            get {
                // A missing view-state entry counts as the default true, so only an explicit false
                // hides the role list.
                object b = this.ViewState["AllowSelctRole"];
                return b == null || (bool)b;
            }
            set {
                // Writes to view state only when the value changes, so the default takes no
                // view-state space.
                bool b = this.AllowSelectRole;
                if (value != b)
                    this.ViewState["AllowSelctRole"] = value;
            }
        }

        [Category("Data")]
        [DefaultValue("")]
        public string SelectedRole {
            get {
                return this.selectedRole;
            }
            set {
                this.selectedRole = value;
                // Clearing ChildControlsCreated forces a rebuild that shows the new role's
                // permissions; the other data setters do the same.
                this.ChildControlsCreated = false;
            }
        }

        [Category("Data")]
        [DefaultValue("")]
        public string ItemType {
            get {
                return this.itemType;
            }
            set {
                this.itemType = value;
                this.ChildControlsCreated = false;
            }
        }

        [Browsable(false)]
        public IList<ISecured> Items {
            get {
                return this.items;
            }
            set {
                this.items = value;
                this.ChildControlsCreated = false; 
            }
        }

        [Category("Data")]
        public string ProviderName {
            get {
                return this.providerName;
            }
            set {
                this.providerName = value;
                this.ChildControlsCreated = false;
            }
        }

        /// <summary>
        /// A custom template must hold a ListControl with ID rolesList, a button with ID
        /// saveButton, and allow and deny checkboxes for every named service, with spaces in the
        /// name turned into underscores.
        /// </summary>
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(PermissionSet), BindingDirection.TwoWay)]
        [Browsable(false)]
        public virtual ITemplate ItemTemplate
        {
            get
            {
                return this.itemTemplate;
            }
            set
            {
                this.itemTemplate = value;
            }
        }

        /// <summary>
        /// Markup used when no ItemTemplate is set; it builds one row per item that has a service
        /// name.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            private ServicesPermissionSet parent;

            public DefaultTemplate(ServicesPermissionSet parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(Control container)
            {
                HtmlGenericControl fieldset = new HtmlGenericControl("fieldset");
                container.Controls.Add(fieldset);
                DropDownList rolesList = new DropDownList();
                rolesList.ID = "rolesList";
                fieldset.Controls.Add(rolesList);

                if (this.parent != null && this.parent.items != null) {
                    HtmlGenericControl ul = new HtmlGenericControl("ul");
                    fieldset.Controls.Add(ul);
                    IList<ISecured> items = this.parent.items;
                    for (int i = 0; i < items.Count; i++) {
                        // Items without a service name are skipped, so no row is rendered for
                        // them.
                        if (items[i] is IServiceName) {
                            string key = ((IServiceName)items[i]).ServiceName;

                            HtmlGenericControl li = new HtmlGenericControl("li");
                            ul.Controls.Add(li);
                            HtmlGenericControl strong = new HtmlGenericControl("strong");
                            strong.InnerText = key;
                            li.Controls.Add(strong);

                            CheckBox allowCheckBox = new CheckBox();
                            // Spaces become underscores in the ID: a service named Mail Service
                            // gets allowMail_Service and denyMail_Service, while the label keeps
                            // the original name.
                            allowCheckBox.ID = "allow" + key.Replace(' ', '_');
                            allowCheckBox.Text = "Allow";
                            li.Controls.Add(allowCheckBox);

                            CheckBox denyCheckBox = new CheckBox();
                            denyCheckBox.ID = "deny" + key.Replace(' ', '_');
                            denyCheckBox.Text = "Deny";
                            li.Controls.Add(denyCheckBox);
                        }
                    }
                }

                Button saveButton = new Button();
                saveButton.ID = "saveButton";
                saveButton.Text = Messages.Save;
                container.Controls.Add(saveButton);
            }
        }

        /// <summary>
        /// Holds the instantiated template and caches lookups of the role list, the save button and
        /// the checkboxes; a new Container on every build means the caches never point to controls
        /// from an earlier build.
        /// </summary>
        private class Container : GenericContainer<ServicesPermissionSet>
        {
            private ListControl rolesList;
            private IButtonControl submitButton;
            private Dictionary<string, Control> checkBoxes;

            public Container(ServicesPermissionSet owner) : base(owner, true) { }

            public ListControl RolesList
            {
                get
                {
                    // Looked up once and then cached for the rest of this build.
                    if (this.rolesList == null)
                        this.rolesList = FindRequiredControl<ListControl>("rolesList");
                    return this.rolesList;
                }
            }

            public IButtonControl SubmitButton
            {
                get {
                    // Cached after the first lookup of the control with ID saveButton.
                    if (this.submitButton == null)
                        this.submitButton = (IButtonControl)FindControl(typeof(IButtonControl), "saveButton", true);
                    return this.submitButton;
                }
            }

            public Dictionary<string, Control> CheckBoxes
            {
                get
                {
                    if (this.checkBoxes == null) {
                        // Collects every ICheckBoxControl in the template once; callers index the
                        // result by IDs such as "allow" + name.
                        this.checkBoxes = this.FindControls<ICheckBoxControl>();
                    }
                    return this.checkBoxes;
                }
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer) 
        {
            // Only the class attribute is added; the base method is not called, so no other
            // WebControl attributes are written here.
            if (!String.IsNullOrEmpty(this.CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        #region Control Lifecycle
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration the control-state methods would not be called; it happens
            // only when the control sits on a page.
            if (this.Page != null)
                this.Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            // Provider, role and type are saved at indices 0 to 2, the order LoadControlState
            // reads them back.
            return new object[] {
				this.providerName,
				this.selectedRole,
				this.itemType
            };
        }

        protected override void LoadControlState(object savedState)
        {
            // A null state leaves the fields unchanged.
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                this.providerName = (string)state[0];
                this.selectedRole = (string)state[1];
                this.itemType = (string)state[2];
            }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            // Returns when nothing was built. Otherwise Save is enabled unless the role is
            // unrestricted on all items.
            if (this.container == null)
                return;
            ((WebControl)this.container.SubmitButton).Enabled = (!this.unrestricted);
            MonitorChanges.BypassButtons(container.SubmitButton);
        }

        protected override void CreateChildControls() {
            // Drops the controls of the earlier build so a rebuild does not leave duplicate rows
            // or handlers.
            this.Controls.Clear();

            // Nothing is built when Items is null or empty.
            if (this.items != null && this.items.Count > 0) {
                this.container = new Container(this);

                if (this.itemTemplate == null) {
                    // Stored in the field, so later rebuilds reuse this default template.
                    this.itemTemplate = new DefaultTemplate(this);
                }
                this.itemTemplate.InstantiateIn(this.container);
                this.Controls.Add(this.container);

                // Roles come from the provider named by the first item only.
                SecurityProvider provider = SecurityManager.Providers[Items[0].SecurityProviderName];

                // roles list
                List<string> roles = new List<string>();
                foreach (string role in provider.RoleProvider.GetAllRoles()) {
                    roles.Add(role);
                }
                // everyone is added last, so roles[0] always exists when a default is chosen
                // below.
                roles.Add("everyone");
                ListControl rolesList = this.container.RolesList;
                if (rolesList != null) {
                    // setup the list so if the current role doesn't exist it will show the first role instead
                    if (String.IsNullOrEmpty(this.selectedRole)) {
                        // With roles Admins and everyone and no stored selection, Admins becomes
                        // the selected role.
                        this.selectedRole = roles[0];
                    }
                    // When AllowSelectRole is false the list is hidden, but the selected role
                    // still drives the boxes.
                    rolesList.Visible = this.AllowSelectRole;
                    rolesList.AutoPostBack = true;
                    // A new selection posts back at once, and the handler triggers a rebuild for
                    // that role.
                    rolesList.SelectedIndexChanged += new EventHandler(this.roles_SelectedIndexChanged);

                    ListItem item;
                    foreach (string key in roles) {
                        item = new ListItem(key);
                        // The match ignores case, so a stored role admins selects Admins.
                        if (key.Equals(this.selectedRole, StringComparison.OrdinalIgnoreCase))
                            item.Selected = true;
                        rolesList.Items.Add(item);
                    }
                }
                
                // checkboxes
                if (!String.IsNullOrEmpty(this.selectedRole)) {

                    // One pass per item: each item's permission for the role feeds the
                    // unrestricted flag, and items with a service name also set their checkbox
                    // pair.
                    for (int j = 0; j < items.Count; j++) {
                        ApplicationPermission applicationPermission = items[j].GetPermission(new string[] { this.selectedRole });

                        ApplicationPermission everyonePermission = null;

                        // The flag starts from the first item and is ANDed with each later one:
                        // with three items of which only the second is restricted, it ends false.
                        if (j == 0) {
                            this.unrestricted = applicationPermission.IsUnrestricted();
                        } 
                        else {
                            this.unrestricted = (this.unrestricted && applicationPermission.IsUnrestricted());
                        }

                        if (items[j] is IServiceName) {
                            ISecured securable = items[j];
                            // The key is trimmed and then has its spaces replaced before the allow
                            // and deny IDs are formed.
                            string key = ((IServiceName)securable).ServiceName.Trim();
                            key = key.Replace(' ', '_');
                            WebControl allowCheckBox;
                            Control c;
                            // Both boxes must exist for every named service; a missing one throws
                            // an HttpException naming the expected ID.
                            if (this.container.CheckBoxes.TryGetValue("allow" + key, out c)) {
                                allowCheckBox = (WebControl)c;
                            } else {
                                throw new HttpException(String.Format(Messages.RequiredControlNotFound, typeof(Container).FullName, typeof(ICheckBoxControl).FullName, "allow" + key));
                            }
                            WebControl denyCheckBox;
                            if (this.container.CheckBoxes.TryGetValue("deny" + key, out c)) {
                                denyCheckBox = (WebControl)c;
                            } else {
                                throw new HttpException(String.Format(Messages.RequiredControlNotFound, typeof(Container).FullName, typeof(ICheckBoxControl).FullName, "deny" + key));
                            }

                            // Uses this item's own unrestricted state, so one unrestricted service
                            // is locked while the others stay editable.
                            if (applicationPermission.IsUnrestricted()) {
                                ((ICheckBoxControl)allowCheckBox).Checked = true;
                                allowCheckBox.Enabled = false;
                                ((ICheckBoxControl)denyCheckBox).Checked = false;
                                denyCheckBox.Enabled = false;
                            } else {
                                // Only the item's first right is tested: with Grant 3 and a first
                                // right valued 1, Allow is checked, since 3 & 1 is 1.
                                int value = securable.GetRights().GetValue(0);

                                ((ICheckBoxControl)allowCheckBox).Checked = ((applicationPermission.Grant & value) == value);
                                ((ICheckBoxControl)denyCheckBox).Checked = ((applicationPermission.Deny & value) == value);

                                if (securable.InheritsPermissions && everyonePermission != null) {
                                    allowCheckBox.Enabled = (!((everyonePermission.Grant & value) == value));
                                    denyCheckBox.Enabled = (!((everyonePermission.Deny & value) == value));
                                } else {
                                    allowCheckBox.Enabled = true;
                                    denyCheckBox.Enabled = true;
                                }
                            }
                            // Disabled boxes get the disabled CSS class so the template can style
                            // them.
                            if (!allowCheckBox.Enabled)
                                allowCheckBox.CssClass = "disabled";
                            if (!denyCheckBox.Enabled)
                                denyCheckBox.CssClass = "disabled";
                        }
                    }

                    // The command name and handler are attached on every build because the button
                    // is new each time.
                    this.container.SubmitButton.CommandName = "SavePermissions";
                    this.container.SubmitButton.Command += new CommandEventHandler(button_Command);
                }

            }
        }

        #endregion

        private void button_Command(object sender, CommandEventArgs e) {
            // The save is ignored only when the role is unrestricted on every item, matching the
            // disabled button.
            if (this.unrestricted)
                return;
            switch (e.CommandName) {
                case "SavePermissions":
                    System.ComponentModel.CancelEventArgs ce = new System.ComponentModel.CancelEventArgs();
                    this.OnUpdating(ce);
                    // A handler of Updating can set Cancel to stop the save before any item is
                    // written.
                    if (ce.Cancel)
                        return;

                    // Each named item is written on its own with grant and deny set either to 0 or
                    // to its first right's value. For example, Allow checked and Deny unchecked on
                    // a service whose first right is 1 writes a grant of 1 and a deny of 0.
                    for (int j = 0; j < items.Count; j++) {
                        if (items[j] is IServiceName) {
                            ISecured item = items[j];
                            string name = ((IServiceName)item).ServiceName;
                            int grant = 0;
                            int deny = 0;

                            // The IDs are formed from the service name the same way the default
                            // template formed them, with spaces replaced by underscores.
                            Control c = container.CheckBoxes["allow" + name.Replace(' ', '_')];
                            Control d = container.CheckBoxes["deny" + name.Replace(' ', '_')];
                            if (((ICheckBoxControl)c).Checked) {
                                grant = item.GetRights().GetValue(0);
                            }
                            if (((ICheckBoxControl)d).Checked) {
                                deny = item.GetRights().GetValue(0);
                            }

                            // Writes the masks for the selected role on this item only.
                            item.SetPermissions(grant, deny, new string[] { this.selectedRole });
                        }
                    }
                    // Raised once, after all items are written.
                    this.OnUpdated(EventArgs.Empty);
                    break;
            }
        }

        private void roles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs during postback event handling; storing the role and clearing
            // ChildControlsCreated rebuilds the editor for it before rendering.
            this.selectedRole = ((ListControl)sender).SelectedValue;
            this.ChildControlsCreated = false;
        }

        protected void OnUpdating(System.ComponentModel.CancelEventArgs e)
        {
            // Calls the Updating handlers from the Events list; if none are attached nothing
            // happens.
            System.ComponentModel.CancelEventHandler handler = (System.ComponentModel.CancelEventHandler)this.Events[EventUpdatingKey];
            if (handler != null)
                handler(this, e);
        }

        protected void OnUpdated(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EventUpdatedKey];
            if (handler != null)
                handler(this, e);
        }

        #region Events

        [Category("Action")]
        public event System.ComponentModel.CancelEventHandler Updating
        {
            // Raised before saving; setting Cancel stops every write and the Updated event.
            add { this.Events.AddHandler(EventUpdatingKey, value); }
            remove { this.Events.RemoveHandler(EventUpdatingKey, value); }
        }

        [Category("Action")]
        public event EventHandler Updated
        {
            // Raised after all named items have been written for the selected role.
            add { this.Events.AddHandler(EventUpdatedKey, value); }
            remove { this.Events.RemoveHandler(EventUpdatedKey, value); }
        }

        #endregion
    }
    
}
