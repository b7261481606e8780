/*
 * Holds the RoleSettings elements of a configuration section as a collection keyed by each
 * element's Name. The configuration system creates elements through CreateNewElement, and callers
 * read them by position or by name.
 */
using System.Configuration;

namespace Telerik.Security.Configuration
{
    [ConfigurationCollection(typeof(RoleSettings))]
    public sealed class RoleSettingsCollection : ConfigurationElementCollection
    {
        public RoleSettingsCollection()
            : base()
        {
        }

        public RoleSettings this[int index]
        {
            get
            {
                return (RoleSettings)BaseGet(index);
            }
            set
            {
                // Any element already at this index is removed first, so the new value takes its
                // place instead of pushing the old one along.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Hides the base string indexer so a lookup by Name returns a typed RoleSettings.
        /// </summary>
        new public RoleSettings this[string key]
        {
            get
            {
                return (RoleSettings)BaseGet(key);
            }
        }

        public void Add(RoleSettings roleSettings)
        {
            BaseAdd(roleSettings);
        }

        public void Clear()
        {
            BaseClear();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new RoleSettings();
        }

        // Overrides the System.Configuration.ConfigurationElementCollection.
        // GetElementKey(ConfigurationElement) method.
        // Gets the element key for a specified configuration element.
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key used by the string indexer and Remove, so elements with the same
            // Name share one key.
            return ((RoleSettings)element).Name;
        }

        public void Remove(string name)
        {
            BaseRemove(name);
        }
    }
}
