/*
 * Shows, edits or creates one user's profile by building a form with one control per configured
 * profile property and copying values between that form and the profile store. CreateChildControls
 * picks a view from Mode and puts the supplied or default template into a container for that mode.
 * SetTemplateControls then fills in the controls by matching control IDs to property names. On
 * submit, SetProfileProperties reads the same IDs back, converts the text to each property's type,
 * saves and raises ProfileSaved, while cancel reloads the stored values. Changing Mode, Username
 * or GenerateButtonsInDefaultTemplate forces the child controls to be rebuilt.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.Profile;
using System.Configuration;
using System.Security.Principal;
using System.Web.Security;
using Telerik.Cms.Web.UI;
using Telerik.Framework.Web;

namespace Telerik.Security.WebControls
{
	[ToolboxData("<{0}:ManageProfile runat=\"server\"></{0}:ManageProfile>")]
	[Bindable(false)]
	public class ManageProfile : CompositeControl
	{
		#region Fields

		/// <summary>
		/// True by default, so a default edit or insert template adds submit and cancel buttons
		/// unless this is turned off.
		/// </summary>
		private bool generateButtonsInDefaultTemplate = true;
		private ITemplate viewTemplate;
		private ITemplate editTemplate;
		private ITemplate insertTemplate;
		/// <summary>
		/// True by default: when a profile has neither a first nor a last name, the user name is
		/// shown in the name field.
		/// </summary>
		private bool usernameIfNoNames = true;
		/// <summary>
		/// False by default; when set, an empty Username is replaced by the signed-in user's name
		/// as the controls are built.
		/// </summary>
		private bool currentUsernameByDefault;

		static ManageProfile()
		{
			// The key is created once for the type and is used to store ProfileSaved handlers in
			// the control's Events list.
			EventProfileSaved = new object();
		}

		#endregion		

		#region Methods
		protected override void CreateChildControls()
		{
			// Clearing first means a rebuild after a Mode or Username change starts from an empty
			// tree instead of adding a second form.
			this.Controls.Clear();
			if (String.IsNullOrEmpty(this.Username) && currentUsernameByDefault)
				this.Username = HttpContext.Current.User.Identity.Name;
			// The profile is created before any view is built because SetTemplateControls reads
			// from this field, and Cancel reloads from it later.
			profile = ProfileBase.Create(this.Username);
			switch (this.Mode)
			{
				case Modes.Insert:
					this.CreateInsertView();
					break;
				case Modes.View:
					this.CreateViewView();
					break;
				// Edit, the zero value of Modes, is also the fallback, so a new control starts in
				// Edit mode.
				default:
					this.CreateEditView();
					break;
			}
		}

		private void CreateEditView()
		{
			editContainer = new EditContainer(this);
			// Only the built-in template has GenerateButtons; a custom template decides its own
			// buttons.
			if (EditTemplate is DefaultEditTemplate)
			{
				((DefaultEditTemplate)EditTemplate).GenerateButtons = this.GenerateButtonsInDefaultTemplate;
			}
			EditTemplate.InstantiateIn(editContainer);
			// Values are filled in after instantiation, so the controls with property-name IDs
			// exist when they are looked up.
			this.SetTemplateControls();
			// The handlers are wired only if the template has controls with ID submitButton or cancelButton;
			// without them, saving is left to a caller of SetProfileProperties.
			if (editContainer.SubmitButton != null)
				editContainer.SubmitButton.Click += new EventHandler(SubmitButton_Click);
			if (editContainer.CancelButton != null)
				editContainer.CancelButton.Click +=new EventHandler(CancelButton_Click);
			this.Controls.Add(editContainer);
		}

		private void CreateInsertView()
		{
			insertContainer = new InsertContainer(this);
			if (InsertTemplate is DefaultEditTemplate)
			{
				((DefaultEditTemplate)InsertTemplate).GenerateButtons = this.GenerateButtonsInDefaultTemplate;
			}
			InsertTemplate.InstantiateIn(insertContainer);
			this.SetTemplateControls();
			// Insert looks for the IDs submitButton and cancelButton, which are the IDs the
			// default template gives its buttons.
			if (insertContainer.SubmitButton != null)
				insertContainer.SubmitButton.Click += new EventHandler(SubmitButton_Click);
			if (insertContainer.CancelButton != null)
				insertContainer.CancelButton.Click += new EventHandler(CancelButton_Click);
			this.Controls.Add(insertContainer);
		}

		private void CreateViewView()
		{
			viewContainer = new ViewContainer(this);
			// The view container has no buttons, so this view only displays values.
			ViewTemplate.InstantiateIn(viewContainer);
			this.SetTemplateControls();
			this.Controls.Add(viewContainer);
		}

		/// <summary>
		/// Copies stored profile values into the current container's controls, matching each
		/// property to the control whose ID is the property name. A property whose name ends in
		/// Image is split in two: for AvatarImage, both the text of AvatarImageUrl and the picture
		/// of AvatarImage (an Image or HtmlImage) get the stored value. A null value leaves the
		/// control's content unchanged.
		/// </summary>
		private void SetTemplateControls()
		{
			BasicContainer container = this.GetCurrentContainer();
			ITextControl textControl;
			object value;
			Control control;
			object imgValue;
			ITextControl textBox;
			object o;
			ICheckBoxControl checkBox;
			object cbValue;
			foreach (SettingsProperty prop in ProfileBase.Properties)
			{
				if (prop.Name.EndsWith("Image"))
				{
					textControl = container.GetControl(typeof(Control), prop.Name + "Url") as ITextControl;
					if (textControl != null)
					{
						value = profile.GetPropertyValue(prop.Name);
						if (value != null)
						{
							textControl.Text = textControl is IEditableTextControl ? value.ToString() : HttpUtility.HtmlEncode(value.ToString());
						}
					}
					control = container.GetControl(typeof(Control), prop.Name) as Image;
					if (control == null) control = container.GetControl(typeof(Control), prop.Name) as HtmlImage;
					if (control != null)
					{
						imgValue = profile.GetPropertyValue(prop.Name);
						if (imgValue != null)
						{
							if (control is HtmlImage)
								((HtmlImage)control).Src = imgValue.ToString();
							else
								((Image)control).ImageUrl = imgValue.ToString();
						}
					}
				}
				else
				{
					textBox = container.GetControl(typeof(Control), prop.Name) as ITextControl;
					if (textBox != null)
					{
						o = profile.GetPropertyValue(prop.Name);
						// A label or literal shows the value as text, so it gets the value encoded;
						// a text box encodes what it holds itself.
						if (o != null)
						{
							textBox.Text = textBox is IEditableTextControl ? o.ToString() : HttpUtility.HtmlEncode(o.ToString());
						}
					}
					else
					{
						// A Boolean property is looked for as a checkbox only when no text control
						// has its ID; a null stored value leaves the box as it is.
						if (Type.GetTypeCode(prop.PropertyType) == TypeCode.Boolean)
						{
							checkBox = container.GetControl(typeof(Control), prop.Name) as ICheckBoxControl;
							cbValue = profile.GetPropertyValue(prop.Name);
							if ((checkBox != null) && (cbValue != null))
								checkBox.Checked = (bool)cbValue;
						}
					}
				}
			}

			// If both name values are missing or empty, the user name goes into the FirstName text
			// control, or into LastName when there is no FirstName text control.
			if (usernameIfNoNames)
			{
				SettingsProperty firstNameProp = ProfileBase.Properties["FirstName"];
				SettingsProperty lastNameProp = ProfileBase.Properties["LastName"];
				string firstName = null;
				string lastName = null;
				if (firstNameProp != null)
					firstName = (string)profile.GetPropertyValue(firstNameProp.Name);
				if (lastNameProp != null)
					lastName = (string)profile.GetPropertyValue(lastNameProp.Name);
				if (String.IsNullOrEmpty(firstName) && String.IsNullOrEmpty(lastName))
				{
					ITextControl txtControl = container.GetControl(typeof(Control),"FirstName") as ITextControl;
					if (txtControl == null)
						txtControl = container.GetControl(typeof(Control), "LastName") as ITextControl;
					if (txtControl != null)
						txtControl.Text = txtControl is IEditableTextControl ? profile.UserName : HttpUtility.HtmlEncode(profile.UserName);
				}
			}

		}

		/// <summary>
		/// Path passed to ControlUtils.GetTemplate when ViewTemplate is first read; setting it
		/// later does not replace a template that is already cached.
		/// </summary>
		public string ViewTemplateUrl
		{
			get
			{
				return viewTemplateUrl;
			}
			set
			{
				viewTemplateUrl = value;
			}
		}

		public string EditTemplateUrl
		{
			get
			{
				return editTemplateUrl;
			}
			set
			{
				editTemplateUrl = value;
			}
		}

		public string InsertTemplateUrl
		{
			get { return insertTemplateUrl; }
			set { insertTemplateUrl = value; }
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// A change marks the child controls as not created, so the next EnsureChildControls builds
		/// the new view; setting the same value keeps the current tree.
		/// </summary>
		public Modes Mode
		{
			get
			{
				return mode;
			}
			set
			{
				if (mode != value)
					this.ChildControlsCreated = false;
				mode = value;
			}
		}

		[DefaultValue((string)null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateContainer(typeof(ManageProfile))]
		[Browsable(false)]
		public ITemplate EditTemplate
		{
			// Loaded on first read from EditTemplateUrl through ControlUtils.GetTemplate, with
			// DefaultEditTemplate as the type argument, and then cached; a template assigned in
			// markup or code is used as it is.
			get
			{
				if (editTemplate == null)
				{
					editTemplate = ControlUtils.GetTemplate<DefaultEditTemplate>(this.editTemplateUrl);
				}
				return editTemplate;
			}
			set
			{
				editTemplate = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[TemplateContainer(typeof(ManageProfile))]
		[DefaultValue((string)null)]
		public ITemplate InsertTemplate
		{
			get
			{
				// Insert uses the same default template type as Edit, but with its own URL and
				// cache.
				if (insertTemplate == null)
					this.insertTemplate = ControlUtils.GetTemplate<DefaultEditTemplate>(this.insertTemplateUrl);
				return this.insertTemplate;
			}
			set { insertTemplate = value; }
		}

		[Browsable(false)]
		[DefaultValue((string)null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TemplateContainer(typeof(ManageProfile))]
		public ITemplate ViewTemplate
		{
			get
			{
				// The view template loads with DefaultViewTemplate as the type argument and is
				// cached in the same way.
				if (viewTemplate == null)
				{
					viewTemplate = ControlUtils.GetTemplate<DefaultViewTemplate>(viewTemplateUrl);
				}
				return viewTemplate;
			}
			set
			{
				viewTemplate = value;
			}
		}

		/// <summary>
		/// Name of the user whose profile is used; a change forces a rebuild so the profile is
		/// created again for the new name.
		/// </summary>
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				if (username != value)
					this.ChildControlsCreated = false;
				username = value;
			}
		}

		/// <summary>
		/// A change forces a rebuild because the buttons are added only when the template is
		/// instantiated.
		/// </summary>
		public bool GenerateButtonsInDefaultTemplate
		{
			get
			{
				return generateButtonsInDefaultTemplate;
			}
			set
			{
				if (generateButtonsInDefaultTemplate != value)
					this.ChildControlsCreated = false;
				generateButtonsInDefaultTemplate = value;
			}
		}

		/// <summary>
		/// Read whenever values are filled in, so a change shows on the next fill, such as after
		/// Cancel or a rebuild.
		/// </summary>
		public bool UsernameIfNoNames
		{
			get
			{
				return usernameIfNoNames;
			}
			set
			{
				usernameIfNoNames = value;
			}
		}

		/// <summary>
		/// Read only in CreateChildControls, and changing it does not force a rebuild.
		/// </summary>
		public bool CurrentUsernameByDefault
		{
			get
			{
				return currentUsernameByDefault;
			}
			set
			{
				currentUsernameByDefault = value;
			}
		}

		/// <summary>
		/// Writes the form's values into a newly created profile for the given user, not into the
		/// cached profile field. Each property is read from the control with its ID. Text is
		/// converted by the property's type code, Image properties read their Url text box, and
		/// checkboxes give Booleans. Text that fails to parse throws before anything is saved.
		/// </summary>
		public void SetProfileProperties(string username)
		{
			ProfileBase profile = ProfileBase.Create(username);
			BasicContainer container = this.GetCurrentContainer();
			object value;
			Control control;
			ITextControl textControl;
			ICheckBoxControl checkBox;
			foreach (SettingsProperty prop in ProfileBase.Properties)
			{
				value = null;
				control = container.GetControl(typeof(Control), prop.Name);
				if (control is ITextControl)
				{
					textControl = (ITextControl)control;
					if (!String.IsNullOrEmpty(textControl.Text))
					{
						// Numbers use NumberStyles.Any with the current culture, so under a
						// culture whose group separator is a comma, "1,234" becomes 1234 for an
						// Int32 property; type codes not listed, such as Char, leave value null.
						switch (Type.GetTypeCode(prop.PropertyType))
						{
							case TypeCode.String:
								value = textControl.Text;
								break;
							case TypeCode.Int32:
								value = Int32.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Int64:
								value = Int64.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Double:
								value = Double.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.DateTime:
								value = DateTime.Parse(textControl.Text);
								break;
							case TypeCode.Byte:
								value = Byte.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.SByte:
								value = SByte.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Int16:
								value = Int16.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.UInt16:
								value = UInt16.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.UInt32:
								value = UInt32.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.UInt64:
								value = UInt64.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Single:
								value = Single.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Decimal:
								value = Decimal.Parse(textControl.Text, NumberStyles.Any);
								break;
							case TypeCode.Boolean:
								value = Boolean.Parse(textControl.Text);
								break;
						}
					}
					// Empty text clears a string property to an empty string but leaves a
					// non-string property at its stored value.
					if (value != null)
						profile.SetPropertyValue(prop.Name,value);
					else
						if (Type.GetTypeCode(prop.PropertyType) == TypeCode.String)
							profile.SetPropertyValue(prop.Name, "");
				}
				else
				{
					// In the default edit template, the control with an Image property's name is
					// an Image, not a text control, so the value comes from the matching Url text
					// box.
					if (prop.Name.EndsWith("Image"))
					{
						textControl = container.GetControl(typeof(Control), prop.Name + "Url") as ITextControl;
						if (textControl != null && textControl.Text != null)
							profile.SetPropertyValue(prop.Name,textControl.Text);
					}
					else
					{
						if (control is ICheckBoxControl)
						{
							checkBox = (ICheckBoxControl)control;
							// A checkbox always writes its state, so an unchecked box stores
							// false.
							profile.SetPropertyValue(prop.Name, checkBox.Checked);
						}
					}
				}
			}
			// Save runs only when the profile reports changes; ProfileSaved is raised either way.
			if (profile.IsDirty)
				profile.Save();
			EventArgs e = new EventArgs();
			OnProfileSaved(e);
		}

		/// <summary>
		/// Returns the container for the current Mode; it is null until that mode's view has been
		/// built, so call this after the child controls exist.
		/// </summary>
		public BasicContainer GetCurrentContainer()
		{
			if (this.Mode == Modes.Edit)
				return editContainer;
			if (this.Mode == Modes.Insert)
				return insertContainer;
			return viewContainer;
		}

		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Saves for the username field, which may have been filled with the signed-in user's
			// name in CreateChildControls, once the numeric fields have passed their validators.
			this.Page.Validate("ManageProfileVG");
			if (this.Page.IsValid)
				this.SetProfileProperties(this.username);
		}
		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Overwrites the typed input with values from the profile cached when the controls
			// were built; a field whose stored value is null keeps what was typed.
			this.SetTemplateControls();
		}

		/// <summary>
		/// Handlers are looked up under the shared key on each call, so handlers added after the
		/// control was built are still called.
		/// </summary>
		protected virtual void OnProfileSaved(EventArgs e)
		{
			EventHandler h = (EventHandler)Events[EventProfileSaved];
			if (h != null)
				h(this,e);
		}
		#endregion

		#region Inner Classes

		/// <summary>
		/// Common base that lets SetTemplateControls and SetProfileProperties look up controls by
		/// ID without knowing the mode.
		/// </summary>
		public abstract class BasicContainer : GenericContainer<ManageProfile>
		{
			public abstract Control GetControl(Type requiredType, string id);
			public BasicContainer(ManageProfile owner) : base(owner)
			{
			}
		}

		public class EditContainer : BasicContainer
		{
			private IButtonControl submitButton;
			private IButtonControl cancelButton;

			public EditContainer(ManageProfile owner) : base(owner)
			{
			}

			public override Control GetControl(Type requiredType, string id)
			{
				return base.FindControl(requiredType, id, false);
			}

			/// <summary>
			/// Looked up once by the ID submitButton (as the default template names it) and then cached; a control with that ID must
			/// implement IButtonControl or the cast throws.
			/// </summary>
			public IButtonControl SubmitButton
			{
				get
				{
					if (submitButton == null)
						submitButton = (IButtonControl)FindOptionalControl<Control>("submitButton");
					return submitButton;
				}
			}

			public IButtonControl CancelButton
			{
				get
				{
					if (cancelButton == null)
						cancelButton = (IButtonControl)FindOptionalControl<Control>("cancelButton");
					return cancelButton;
				}
			}
		}

		public class InsertContainer : BasicContainer
		{
			private IButtonControl submitButton;
			private IButtonControl cancelButton;

			public InsertContainer(ManageProfile owner) : base(owner)
			{
			}

			public override Control GetControl(Type requiredType, string id)
			{
				return FindControl(requiredType, id, false);
			}

			public IButtonControl SubmitButton
			{
				get
				{
					if (submitButton == null)
						submitButton = (IButtonControl)FindOptionalControl<Control>("submitButton");
					return submitButton;
				}
			}

			public IButtonControl CancelButton
			{
				get
				{
					if (cancelButton == null)
						cancelButton = (IButtonControl)FindOptionalControl<Control>("cancelButton");
					return cancelButton;
				}
			}
		}

		public class ViewContainer : BasicContainer
		{
			public ViewContainer(ManageProfile owner) : base(owner)
			{
			}

			public override Control GetControl(Type requiredType, string id)
			{
				return base.FindControl(requiredType, id, false);
			}
		}

		/// <summary>
		/// Builds a plain edit form from the profile configuration: for each property, a label with
		/// the property name and then a text box whose ID is the property name, so the IDs match
		/// the lookups in SetTemplateControls and SetProfileProperties.
		/// </summary>
		private class DefaultEditTemplate : ITemplate
		{
			private bool generateButtons;
			private ManageProfile parent;

			public DefaultEditTemplate() { }
			public DefaultEditTemplate(ManageProfile parent)
				: this()
			{
				this.parent = parent;
			}

			public void InstantiateIn(Control container)
			{
				foreach (SettingsProperty prop in ProfileBase.Properties)
				{
					Label label = new Label();
					label.ID = prop.Name + "Label";
					label.Text = prop.Name;
					container.Controls.Add(label);
					TextBox textBox = new TextBox();
					textBox.ID = prop.Name;
					switch (Type.GetTypeCode(prop.PropertyType))
					{
						case TypeCode.SByte:
						case TypeCode.Byte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
						case TypeCode.UInt32:
						case TypeCode.Int64:
						case TypeCode.UInt64:
						case TypeCode.Single:
						case TypeCode.Double:
						case TypeCode.Decimal:
							// A numeric property gets a validator in the group ManageProfileVG
							// that targets the text box ID, and the text box joins the same group:
							// whole numbers for the integer types, a fraction too from Single on.
							RegularExpressionValidator validator = new RegularExpressionValidator();
							validator.ID = prop.Name + "Validator";
							validator.ValidationExpression = Type.GetTypeCode(prop.PropertyType) < TypeCode.Single ? @"\s*[-+]?\d+\s*" : @"\s*[-+]?\d+([.,]\d+)?\s*";
							validator.ValidationGroup = "ManageProfileVG";
							validator.ControlToValidate = prop.Name;
							container.Controls.Add(validator);
							textBox.ValidationGroup = "ManageProfileVG";							
							break;
					}
					if (prop.Name.EndsWith("Image"))
					{
						Image imageControl = new Image();
						imageControl.ID = prop.Name;
						container.Controls.Add(imageControl);
						// For AvatarImage, the picture takes the ID AvatarImage and the text box
						// becomes AvatarImageUrl, matching the Url lookups.
						textBox.ID += "Url";
					}
					// A Boolean property gets a checkbox instead of the text box, which is then
					// never added.
					if (Type.GetTypeCode(prop.PropertyType) == TypeCode.Boolean)
					{
						CheckBox checkBox = new CheckBox();
						checkBox.ID = prop.Name;
						container.Controls.Add(checkBox);
					}
					else
					{
						container.Controls.Add(textBox);
					}
				}
				// These button IDs match what InsertContainer looks for.
				if (generateButtons)
				{
					Button submitButton = new Button();
					submitButton.ID = "submitButton";
					submitButton.Text = "Submit";
					submitButton.ValidationGroup = "ManageProfileVG";
					container.Controls.Add(submitButton);
					Button cancelButton = new Button();
					cancelButton.ID = "cancelButton";
					cancelButton.Text = "Cancel";
					container.Controls.Add(cancelButton);
				}
			}

			public bool GenerateButtons
			{
				get
				{
					return this.generateButtons;
				}
				set
				{
					generateButtons = value;
				}
			}
		}

		/// <summary>
		/// Read-only layout: for each property, a label reading the name followed by ": ", then
		/// either a value label or a disabled checkbox for Booleans.
		/// </summary>
		private class DefaultViewTemplate : ITemplate
		{
			private ManageProfile parent;

			public DefaultViewTemplate() { }
			public DefaultViewTemplate(ManageProfile parent)
				: this()
			{
				this.parent = parent;
			}

			public void InstantiateIn(Control container)
			{
				foreach (SettingsProperty prop in ProfileBase.Properties)
				{
					Label label = new Label();
					label.ID = prop.Name + "Label";
					label.Text = prop.Name + ": ";
					container.Controls.Add(label);
					if (Type.GetTypeCode(prop.PropertyType) != TypeCode.Boolean)
					{
						// An Image property's text takes the ID with Url, as in the edit template,
						// so that the picture below keeps the property name.
						Label valueLabel = new Label();
						valueLabel.ID = prop.Name.EndsWith("Image") ? prop.Name + "Url" : prop.Name;
						container.Controls.Add(valueLabel);
					}
					else
					{
						CheckBox checkBox = new CheckBox();
						checkBox.ID = prop.Name;
						checkBox.Enabled = false;
						container.Controls.Add(checkBox);
					}
					if (prop.Name.EndsWith("Image"))
					{
						Image imageControl = new Image();
						imageControl.ID = prop.Name;
						container.Controls.Add(imageControl);
					}
				}
			}
		}

		public enum Modes
		{
			/// <summary>
			/// Edit is listed first, so it is the value held by a mode field that was never set.
			/// </summary>
			Edit,
			Insert,
			View
		}

		#endregion


		private ManageProfile.EditContainer editContainer;
		private ManageProfile.InsertContainer insertContainer;
		private ManageProfile.ViewContainer viewContainer;

		private string viewTemplateUrl;
		private string editTemplateUrl;
		private string insertTemplateUrl;
		private Modes mode;
		private string username;

		private ProfileBase profile;

		/// <summary>
		/// Key for ProfileSaved in the Events list, assigned in the static constructor.
		/// </summary>
		private static readonly object EventProfileSaved;
		[Category("Action")]
		public event EventHandler ProfileSaved
		{
			add { Events.AddHandler(EventProfileSaved, value); }
			remove { Events.RemoveHandler(EventProfileSaved, value); }
		}
	}
}
