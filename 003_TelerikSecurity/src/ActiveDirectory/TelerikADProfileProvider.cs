/*
 * Stores ASP.NET profile values as per-property database rows keyed by the user's directory object
 * GUID rather than by user name. Initialize reads the directory connection string name and
 * optional bind credentials from the provider configuration, removes those keys and passes the
 * rest to the base provider. Every read, write and delete first resolves the user name to a GUID
 * with an escaped sAMAccountName search, then loads the Profile record for that GUID through the
 * ORMapper. Each write call runs in one Transaction: the profile row is created or joined, each
 * property row is created, updated or deleted, and everything commits together.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.Configuration.Provider;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Configuration.Internal;

using Nolics.ORMapper.Base;
using Telerik.DataAccess.AspnetProviders;




namespace Telerik.Security.ActiveDirectory
{
    public class TelerikADProfileProvider: TelerikProfileProvider
    {
        #region Private Fields
        private string ADUserName;
        private string ADPassword;
        private string ADConnectionString; 
        #endregion Private Fields

        #region Public methods and overrided methods
        /// <summary>
        /// config must not be null. The connection string is resolved before the credentials are
        /// read, so an empty or unknown name throws ProviderException before anything else is
        /// stored or the base provider is initialized.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            string connectionStringName = config["ADConnectionStringName"];
            config.Remove("ADConnectionStringName");

            SetConnectionString(connectionStringName);
            SetCredentials(config);

            // The bind credentials are removed only after being stored, so the base provider never
            // receives these directory-only keys.
            config.Remove("connectionUsername");
            config.Remove("connectionPassword");

            base.Initialize(name, config);           
        }

        /// <summary>
        /// Deletes information about profiles in the data source based on
        /// the specified username array.
        /// </summary>
        /// <param name="usernames">
        /// A string array of user names for profiles to be deleted.
        /// </param>
        /// <returns>
        /// The number of profiles deleted from the data source.
        /// </returns>
        public override int DeleteProfiles(string[] usernames)
        {
            int deleted = 0;
            Transaction tr = new Transaction();

           

            try
            {
                // Each name costs one directory search. Names with no stored profile are skipped
                // and not counted. All deletes share one transaction, and the single Commit is
                // never reached if any lookup throws.
                foreach (string name in usernames)
                {
                    // A name the directory cannot find resolves to Guid.Empty, which is no one's
                    // profile, so nothing is deleted or counted for it.
                    Guid id = GetGuidByUsername(name);
                    Profile profile = new Profile(id);
                    profile = (Telerik.DataAccess.AspnetProviders.Profile)OdbClass.LoadByPrimaryKey(profile);
                    if (profile != null && id != Guid.Empty)
                    {
                        tr.Join(profile);
                        profile.Delete();
                        deleted++;
                    }
                }

                // Commits even when nothing was joined, e.g. for an empty array, which returns 0.
                tr.Commit();
            }
            catch
            {
                throw;
            }

            return deleted;
        }

        /// <summary>
        /// Deletes profile properties and information for profiles that match the supplied list of user names.
        /// </summary>
        /// <param name="profiles">
        /// A System.Web.Profile.ProfileInfoCollection of information about profiles that are to be deleted.
        /// </param>
        /// <returns>
        /// The number of profiles deleted from the data source.
        /// </returns>
        public override int DeleteProfiles(ProfileInfoCollection profiles)
        {
            int deleted = 0;
            Transaction tr = new Transaction();

            try
            {
                // Same steps as the array overload, with each name taken from
                // ProfileInfo.UserName.
                foreach (ProfileInfo p in profiles)
                {
                    Guid id = GetGuidByUsername(p.UserName);
                    Profile profile = new Profile(id);
                    profile = (Telerik.DataAccess.AspnetProviders.Profile)OdbClass.LoadByPrimaryKey(profile);
                    if (profile != null && id != Guid.Empty)
                    {
                        tr.Join(profile);
                        profile.Delete();
                        deleted++;
                    }
                }

                tr.Commit();
            }
            catch
            {
                throw;
            }

            return deleted;
        }

        /// <summary>
        /// Retrieves property values from the data source based on the System.Configuration.SettingsContext
        /// and the System.Configuration.SettingsPropertyCollection.
        /// </summary>
        /// <param name="context">
        /// A System.Configuration.SettingsContext describing the current application usage.
        /// </param>
        /// <param name="properties">
        /// A System.Configuration.SettingsPropertyCollection containing the settings property group 
        /// whose values are to be retrieved.
        /// </param>
        /// <returns>
        /// A System.Configuration.SettingsPropertyValueCollection containing the values for the
        /// specified settings property group.
        /// </returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            SettingsPropertyValueCollection svc = new SettingsPropertyValueCollection();


            // An empty property collection returns an empty result without touching the directory
            // or the database.
            if (properties.Count < 1)
                return svc;

            string updateUser = (string)context["UserName"];

            //populate svc with default values from properties SettingsPropertyCollection
            foreach (SettingsProperty prop in properties)
            {
                // ProviderSpecific is rewritten on the shared SettingsProperty itself: primitives
                // and strings become String, everything else Xml, the same rule
                // ConvertObjectToString applies when writing.
                if (prop.SerializeAs == SettingsSerializeAs.ProviderSpecific)
                {
                    if (prop.PropertyType.IsPrimitive || prop.PropertyType == typeof(string))
                        prop.SerializeAs = SettingsSerializeAs.String;
                    else
                        prop.SerializeAs = SettingsSerializeAs.Xml;
                }

                // Every requested property gets an entry holding its default, so properties
                // without a stored row keep their defaults.
                svc.Add(new SettingsPropertyValue(prop));
            }

            // A missing or empty user name, or one the directory lacks, returns the defaults only.
            if (!string.IsNullOrEmpty(updateUser))
            {
                Guid id = GetGuidByUsername(updateUser);
                Profile profile = new Profile(id);
                profile = (Telerik.DataAccess.AspnetProviders.Profile)OdbClass.LoadByPrimaryKey(profile);
                if (profile != null && id != Guid.Empty)
                {
                    Transaction tr = new Transaction();

                   
                    //agregarea custom data
                    for (int i = 0; i < profile.MetaData.Count; i++)
                    {
                        Telerik.DataAccess.AspnetProviders.UserMetaInfo userMeta = profile.MetaData_static[i];
                        // Stored rows whose name matches no requested property are ignored because
                        // the lookup yields null; a matching row replaces the default with its
                        // stored value, which for a type stored as serialized text is read back
                        // through the property's SerializeAs.
                        SettingsPropertyValue prop = svc[userMeta.PropertyName];
                        if (prop != null)
                        {
                            if (userMeta.Value is string && prop.Property.PropertyType != typeof(string))
                                prop.SerializedValue = userMeta.Value;
                            else
                                prop.PropertyValue = userMeta.Value;
                        }
                    }

                }
            }
            return svc;
        }

        /// <summary>
        /// Updates the property values for a single user in the data source based
        /// on the System.Configuration.SettingsContext and System.Configuration.SettingsPropertyCollection
        /// parameters passed in.
        /// </summary>
        /// <param name="context">
        /// A System.Configuration.SettingsContext describing the current application use.
        /// </param>
        /// <param name="properties">
        /// A System.Configuration.SettingsPropertyCollection containing the settings property group
        /// whose values are to be updated.
        /// </param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection properties)
        {

            string updateUser = (string)context["UserName"];
            // Both context entries must be present; IsAuthenticated is unboxed straight to bool.
            bool isAuthenticated = (bool)context["IsAuthenticated"];

            if (updateUser == null || updateUser.Length < 1 || properties.Count < 1)
                return;

            Transaction tr = new Transaction();

            // Pre-scan: the save goes ahead only if at least one dirty property may be written,
            // which for an anonymous user means one whose AllowAnonymous attribute is true.
            // Otherwise the method returns before any directory search or database access.
            bool hasProperties = false;
            //check if has dirty propertis
            foreach (SettingsPropertyValue p in properties)
            {
                if (p.IsDirty)
                {
                    if (!isAuthenticated)
                    {
                        bool allowAnon = (bool)p.Property.Attributes["AllowAnonymous"];
                        if (!allowAnon)
                            continue;
                    }
                    hasProperties = true;
                    break;
                }
            }

            if (!hasProperties)
                return;

            try
            {
                // One UTC timestamp marks the profile for this whole save.
                DateTime userModified = DateTime.UtcNow;

                bool profileHasMetas = false;
                Guid id = GetGuidByUsername(updateUser);
                // A name the directory lacks has no profile of its own to write to.
                if (id == Guid.Empty)
                    return;
                Profile profile = new Profile(id);
                profile = (Telerik.DataAccess.AspnetProviders.Profile)OdbClass.LoadByPrimaryKey(profile);

                // A user without a profile row gets one created in the transaction. An existing
                // row is joined, and its property rows are searched only if it already has some.
                if (profile == null)
                {
                    profile = new Profile(id);
                    tr.Create(profile);
                }
                else
                {
                    tr.Join(profile);
                    profileHasMetas = profile.MetaData.Count > 0;
                }
                profile.LastUpdatedDate = userModified;

                // Every permitted property is processed, not only the dirty ones, so unchanged
                // values are written again and default values are pruned on each save.
                foreach (SettingsPropertyValue p in properties)
                {
                    if (!isAuthenticated)
                    {
                        bool allowAnon = (bool)p.Property.Attributes["AllowAnonymous"];
                        if (!allowAnon)
                            continue;
                    }

                    UserMetaInfo meta = null;

                    if (profileHasMetas)
                    {
                        foreach (UserMetaInfo m in profile.MetaData_static)
                        {
                            // Rows are matched to properties by name ignoring case, and a matched
                            // row is joined so its update or delete is part of the commit.
                            if (m.PropertyName.Equals(p.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                meta = m;
                                tr.Join(meta);
                                break;
                            }
                        }
                    }

                    // A clean property still at its default is not stored, so any existing row for
                    // it is deleted; the same holds for a deserialized property whose value is
                    // null.
                    if ((!p.IsDirty) && (p.UsingDefaultValue))
                    {
                        if (meta != null)
                            meta.Delete();

                        continue;
                    }

                    if (p.Deserialized && p.PropertyValue == null)
                    {
                        if (meta != null)
                            meta.Delete();
                        continue;
                    }

                    // Strings, Int32, bool, double and DateTime are stored as they are, with a
                    // matching MetaValueTypes tag, and an empty string counts as no value. Any
                    // other type is serialized to text and tagged String. For example, an int 5 is
                    // stored as 5 tagged Int32, while a list property serialized as Xml is stored
                    // as its XML text.
                    MetaValueTypes valueType = MetaValueTypes.String;
                    object metaValue = null;

                    if (p.Property.PropertyType == typeof(string))
                    {
                        valueType = MetaValueTypes.String;
                        metaValue = string.IsNullOrEmpty((string)p.PropertyValue) ? null : p.PropertyValue;
                    }
                    else
                        if (p.Property.PropertyType == typeof(Int32))
                        {
                            valueType = MetaValueTypes.Int32;
                            metaValue = p.PropertyValue;
                        }
                        else
                            if (p.Property.PropertyType == typeof(bool))
                            {
                                valueType = MetaValueTypes.Boolean;
                                metaValue = p.PropertyValue;
                            }
                            else
                                if (p.Property.PropertyType == typeof(double))
                                {
                                    valueType = MetaValueTypes.Double;
                                    metaValue = p.PropertyValue;
                                }
                                else
                                    if (p.Property.PropertyType == typeof(DateTime))
                                    {
                                        valueType = MetaValueTypes.DateTime;
                                        metaValue = p.PropertyValue;
                                    }
                                    else
                                    {
                                        metaValue = ConvertObjectToString(p.PropertyValue, p.Property.PropertyType, p.Property.SerializeAs, p.Property.ThrowOnErrorSerializing);
                                    }

                    // A null result, from an empty string or a failed conversion that was not
                    // rethrown, removes any stored row instead of saving null.
                    if (metaValue == null)
                    {
                        if (meta != null)
                            meta.Delete();
                        continue;
                    }

                    // A new row takes the profile's UserId and the property name. ValueType is
                    // assigned again below, so an existing row's tag follows a change of property
                    // type.
                    if (meta == null)
                    {
                        meta = new UserMetaInfo();
                        meta.UserId = profile.UserId;
                        meta.PropertyName = p.Name;
                        meta.ValueType = valueType;
                        tr.Create(meta);
                    }
                    meta.ValueType = valueType;
                    meta.Value = metaValue;
                }

                // All creates, updates and deletes, together with the profile timestamp, commit at
                // once.
                tr.Commit();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion Public methods and overrided methods

        #region Private Methods

        /// <summary>
        /// Searches the configured directory for the account with this sAMAccountName, binding with
        /// the stored credentials only when a password was configured. Returns the objectGUID bytes
        /// as a Guid, or Guid.Empty when no entry is found or the entry does not hold exactly one
        /// value. Directory errors propagate to the caller.
        /// </summary>
        private Guid GetGuidByUsername(string username)
        {
            DirectoryEntry de = null;
            if (!String.IsNullOrEmpty(ADPassword))
            {
                de = new DirectoryEntry(ADConnectionString, ADUserName, ADPassword);
            }
            else
            {
                de = new DirectoryEntry(ADConnectionString);
            }
            // The name is escaped so that filter metacharacters in it are matched literally
            // instead of changing the filter.
            DirectorySearcher ds = new DirectorySearcher(de, "sAMAccountName=" + EscapeLdapFilterValue(username));
            ds.PropertiesToLoad.Add("objectguid");
            Guid guid = Guid.Empty;
            try
            {
                SearchResult result = ds.FindOne();
                if (result != null)
                {
                    if (result.Properties["objectguid"].Count == 1)
                    {
                        guid = new Guid((byte[])result.Properties["objectGuid"][0]);
                    }
                }
            }
            catch
            {
                throw;
            }

            return guid;
        }

        /// <summary>
        /// Replaces backslash, asterisk, parentheses and NUL with a backslash followed by their
        /// two-digit hex code; for example a(b* becomes a\28b\2a. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private void SetCredentials(NameValueCollection config)
        {
            this.ADUserName = config["connectionUsername"];
            this.ADPassword = config["connectionPassword"];
        }


        /// <summary>
        /// Looks the name up in the connectionStrings section of the application root's web
        /// configuration and stores its text. Throws ProviderException when the name is empty, when
        /// the section has no entries, or when the name is not among them.
        /// </summary>
        private void SetConnectionString(string ADConnectionStringName)
        {
            if (!String.IsNullOrEmpty(ADConnectionStringName))
            {
                System.Configuration.Configuration cfg = WebConfigurationManager.OpenWebConfiguration("~/");
                ConnectionStringsSection connSection = (ConnectionStringsSection)cfg.GetSection("connectionStrings");

                if (connSection.ConnectionStrings.Count > 0)
                {
                    if (connSection.ConnectionStrings[ADConnectionStringName] != null)
                    {
                        this.ADConnectionString = connSection.ConnectionStrings[ADConnectionStringName].ConnectionString;
                    }
                    else
                        throw new ProviderException("invalid connection string name");
                }
                else
                    throw new ProviderException("no connections");
            }
            else
            {
                throw new ProviderException("connection string name not specified");
            }

        }


        /// <summary>
        /// Turns a property value into text according to its serialization mode, resolving
        /// ProviderSpecific the same way GetPropertyValues does. Returns null when the mode matches
        /// no case, or when serialization fails and throwOnError is false. SetPropertyValues then
        /// deletes the stored row.
        /// </summary>
        private string ConvertObjectToString(object propValue, Type type, SettingsSerializeAs serializeAs, bool throwOnError)
        {
            if (serializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                if (type == typeof(string) || type.IsPrimitive)
                    serializeAs = SettingsSerializeAs.String;
                else
                    serializeAs = SettingsSerializeAs.Xml;
            }

            try
            {
                switch (serializeAs)
                {
                    case SettingsSerializeAs.String:
                        // String needs a TypeConverter that converts both to and from string, so
                        // the value can be read back later. Otherwise the ArgumentException is
                        // raised and handled by the catch below like any other failure.
                        TypeConverter converter = TypeDescriptor.GetConverter(type);
                        if ((converter != null) &&
                            converter.CanConvertTo(typeof(string)) &&
                            converter.CanConvertFrom(typeof(string)))
                            return converter.ConvertToString(propValue);
                        else
                            throw new ArgumentException("Unable to convert type " + type.ToString() + " to string", "type");

                    // Binary stores the BinaryFormatter output as Base64 text, so every three
                    // bytes become four characters.
                    case SettingsSerializeAs.Binary:
                        MemoryStream stream = new MemoryStream();
                        try
                        {
                            BinaryFormatter bFormatter = new BinaryFormatter();
                            bFormatter.Serialize(stream, propValue);
                            byte[] buffer = stream.ToArray();
                            return Convert.ToBase64String(buffer);
                        }
                        finally
                        {
                            stream.Close();
                        }

                    case SettingsSerializeAs.Xml:
                        XmlSerializer serializer = new XmlSerializer(type);
                        StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
                        serializer.Serialize(writer, propValue);
                        return writer.ToString();
                }
            }
            catch (Exception)
            {
                if (throwOnError) throw;
            }
            return null;
        }
        #endregion Private Methods

    }
}
