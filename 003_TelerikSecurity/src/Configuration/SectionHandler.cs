/*
 * Maps the telerik/security configuration section onto typed properties: a default provider name,
 * a provider list, role settings and two optional strings. Values are read and written through the
 * ConfigurationSection indexer by attribute name, so each string key must match the attribute name
 * in the configuration file.
 */
using System;
using System.Configuration;
using Telerik.Cms.Web.UI;

namespace Telerik.Security.Configuration
{
    /// <summary>
    /// The handled section for telerik/security configurations.
    /// </summary>
    public class SectionHandler : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets the default provider.
        /// </summary>
        /// <value>The default provider.</value>
        [StringValidator]
        [ConfigurationProperty("defaultProvider")]
        public string DefaultProvider
        {
            get { return (string)this["defaultProvider"]; }
            set { this["defaultProvider"] = value; }
        }

        /// <summary>
        /// Gets the providers collection.
        /// </summary>
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)this["providers"]; }
        }

        /// <summary>
        /// Gets the roles collection.
        /// </summary>
        [ConfigurationProperty("roles")]
        public RoleSettingsCollection Roles
        {
            get { return (RoleSettingsCollection)this["roles"]; }
        }

        /// <summary>
        /// Optional; when the attribute is absent, the declared default value is returned.
        /// </summary>
        [ConfigurationProperty("cmsProvidersName", DefaultValue = "Sitefinity", IsRequired = false)]
        public string CmsProvidersName
        {
            get
            {
                // A null stored value is returned as an empty string, so this getter never returns
                // null.
                object temp = this["cmsProvidersName"];
                if (null != temp)
                {
                    return (string)temp;
                }
                return String.Empty;
            }
            set { this["cmsProvidersName"] = value; }
        }

        [ConfigurationProperty("communityEditionUser", DefaultValue = "", IsRequired = false)]
        public string CommunityEditionUser
        {
            get
            {
                // Same null-to-empty handling as CmsProvidersName; here the declared default is
                // already empty.
                object temp = this["communityEditionUser"];
                if (null != temp)
                {
                    return (string)temp;
                }
                return String.Empty;
            }
            set { this["communityEditionUser"] = value; }
        }
    }
}
