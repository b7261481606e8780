/*
 * Base for rights sets: an ordered list of string keys in which each right's value is two to the
 * power of its position, with display names taken from RightValueAttribute marks. The scanning
 * constructor fills keys from public static properties that carry such a mark. Derived classes
 * that pass false fill keys themselves and supply names by overriding GetName(int).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Defines rights.
    /// </summary>
    public abstract class Rights
    {
        /// <summary>
        /// Attributes found by the scan, stored at the same indexes as keys; null when scanning is
        /// off.
        /// </summary>
        List<RightValueAttribute> attributes;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Rights"/> class.
        /// </summary>
        public Rights() : this(true) { }


        /// <summary>
        /// The keys added in this rights instance.
        /// </summary>
        protected internal List<string> keys = new List<string>();


        /// <summary>
        /// Internal, so only types in this assembly can skip the scan, as DynamicRights does.
        /// </summary>
        internal Rights(bool scan)
        {
            if (scan)
            {
                this.attributes = new List<RightValueAttribute>();

                Type type = this.GetType();

                // FlattenHierarchy also includes public static properties declared on base
                // classes. Keys follow the order in which reflection returns the properties.
                PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

                foreach (PropertyInfo pi in properties)
                {
                    object[] atts = pi.GetCustomAttributes(typeof(RightValueAttribute), true);

                    // Only the first matching attribute is kept, and unmarked properties, such as
                    // an Instance accessor, do not become rights.
                    if (atts.Length > 0)
                    {
                        this.keys.Add(pi.Name);
                        this.attributes.Add((RightValueAttribute)atts[0]);
                    }
                }
            }
        }


        /// <summary>
        /// Gets a sorted collection of all available right keys. These keys are expected to be powers of 2, so that they can
        /// be combined to form right masks, that can later be compared against each other using the built-in bitmasking 
        /// capabilities of .NET enumerators.
        /// </summary>
        public IList<string> Keys
        {
            // A read-only wrapper over the live list, so callers see later additions but cannot
            // add or remove keys.
            get { return new ReadOnlyCollection<string>(this.keys); }
        }

        /// <summary>
        /// Gets a security rights mask based on the specified key. Since Telerik.Security allows right without values (for which it assumes a value of 0),
        /// returning 0 from this method should not break scripts. The value is calculated as the power of 2 to the index of the key, which is
        /// the binary logarithm of the value returned by this method.
        /// </summary>
        /// <param name="key">The key to get the value for.</param>
        /// <returns>The value of the security right with the specified key.</returns>
        public virtual int GetValue(string key)
        {
            int i = this.keys.IndexOf(key);
            if (i == -1)
            {
                throw new ArgumentException("Key not found");
            }
            // The key at index 3 gives 2^3 = 8. The value is computed as a double and cast to int,
            // and a key that is not in the list throws ArgumentException instead of producing a
            // value.
            return (int)Math.Pow(2, i);
        }

        /// <summary>
        /// Gets a security rights mask based on the key at the specified index. Since Telerik.Security allows right without values (for which it assumes a value of 0),
        /// returning 0 from this method should not break scripts. The value is calculated as the power of 2 to the specified index.
        /// </summary>
        /// <param name="index">The index to get the value for.</param>
        /// <returns>The value of the security right at the specified index.</returns>
        public virtual int GetValue(int index)
        {
            // Valid indexes run from 0 to Count-1: index 0 gives 1 and index 4 gives 16.
            if (index < 0 || index >= this.keys.Count)
            {
                throw new IndexOutOfRangeException();
            }

            return (int)Math.Pow(2, index);
        }

        /// <summary>
        /// Gets the display name of the security right with the specified key.
        /// </summary>
        /// <param name="key">The key to lookup for the name.</param>
        /// <returns>The display name of the specified right.</returns>
        public virtual string GetName(string key)
        {
            int i = this.keys.IndexOf(key);
            if (i == -1)
            {
                throw new ArgumentException("Key not found");
            }

            // Resolves the key to its index and defers to the index overload, which derived
            // classes may override.
            return this.GetName(i);
        }

        /// <summary>
        /// Gets the display name of the security right at the specific index.
        /// </summary>
        /// <param name="index">The index at which to lookup for the name.</param>
        /// <returns>The display name for the right key at the specified index.</returns>
        public virtual string GetName(int index)
        {
            // Relies on the attributes list from the scan. With scanning off that list is null, so
            // classes built that way override this method.
            return this.attributes[index].DisplayName;
        }
    }
}
