/*
 * Builds a rights set from keys given at runtime instead of scanning marked properties, and can
 * merge in the keys of existing Rights instances. Display names are kept in a list that runs
 * parallel to the keys. Each right's value comes from the inherited GetValue, so it depends on the
 * key's position in the combined list. Merge adds only keys not yet present and records each
 * merged type once.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Provides support for creating security rights instances based on keys supplied at runtime.
    /// </summary>
    public class DynamicRights : Rights
    {
        /// <summary>
        /// Display names, stored at the same indexes as the keys they belong to.
        /// </summary>
        private List<string> names;
        /// <summary>
        /// Types already merged, so merging the same Rights type a second time adds nothing; null
        /// until the first merge.
        /// </summary>
        private List<Type> merged;


        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicRights"/> class.
        /// </summary>
        /// <param name="keys">The keys to use as rights.</param>
        public DynamicRights(params string[] keys)
            : this((Rights)null, keys) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicRights"/> class.
        /// </summary>
        /// <param name="keysNames">A list of key-displayName pairs to use as rights.</param>
        public DynamicRights(params KeyValuePair<string, string>[] keysNames)
            : this((Rights)null, keysNames) { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicRights"/> class.
        /// </summary>
        /// <param name="rights">A Rights instance whose keys to merge. These will be added at the beginning of the list.</param>
        /// <param name="keys">The keys to use as rights.</param>
        public DynamicRights(Rights rights, params string[] keys) : base(false)
        {
            // base(false) skips property scanning, so keys holds only what these constructors and
            // Merge add.
            this.names = new List<string>();

            // The keys given here take positions 0 onward, and merged keys are appended after
            // them. For example, Read and Write merged with CrudRights give Read the value 1,
            // Write 2, and the CrudRights keys 4, 8 and so on.
            this.keys.AddRange(keys);
            this.names.AddRange(keys);

            this.Merge(rights);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicRights"/> class.
        /// </summary>
        /// <param name="rights">A Rights instance whose keys to merge. These will be added at the beginning of the list.</param>
        /// <param name="keysNames">A list of key-displayName pairs to use as rights.</param>
        public DynamicRights(Rights rights, params KeyValuePair<string, string>[] keysNames) : base(false)
        {
            this.names = new List<string>();

            // Each pair adds its key and its display name at the same index.
            foreach (KeyValuePair<string, string> p in keysNames)
            {
                this.keys.Add(p.Key);
                this.names.Add(p.Value);
            }

            this.Merge(rights);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicRights"/> class.
        /// </summary>
        /// <param name="rights">A list of Rights instances whose keys to merge. These will be added at the beginning of the list.</param>
        public DynamicRights(params Rights[] rights)
        {
            // This constructor uses the scanning base constructor. The instances are merged in
            // order, and keys that an earlier instance already supplied are skipped.
            this.names = new List<string>();

            foreach (Rights r in rights)
                this.Merge(r);
        }


        /// <summary>
        /// Gets the display name of the security right at the specific index. If none have been supplied for this key during construction, the key will be the same.
        /// </summary>
        /// <param name="index">The index at which to lookup for the name.</param>
        /// <returns>The display name for the right key at the specified index.</returns>
        public override string GetName(int index)
        {
            // Reads the name list built by the constructors and Merge, which is indexed the same
            // way as keys.
            if (this.names != null)
            {
                return this.names[index];
            }
            return this.keys[index];
        }

        /// <summary>
        /// Gets all Rights instances types, merged into this dynamic instance.
        /// </summary>
        public IList<Type> MergedTypes
        {
            get { return this.merged; }
        }

        private void Merge(Rights rights)
        {
            if (rights != null)
            {
                Type thisType = this.GetType();
                Type rightsType = rights.GetType();

                // Instances of the same type as this one are never merged, and a type already
                // recorded in merged is skipped, so each Rights type contributes once.
                if (rightsType != thisType && (this.merged == null || !this.merged.Contains(rightsType)))
                {
                    for (int i = 0; i < rights.keys.Count; i++)
                    {
                        string key = rights.keys[i];
                        // A key already present keeps its first position and name, so the values
                        // of existing rights do not shift.
                        if (!this.keys.Contains(key))
                        {
                            this.keys.Add(key);
                            this.names.Add(rights.GetName(i));
                        }
                    }

                    if (rightsType != thisType)
                    {
                        if (this.merged == null)
                        {
                            this.merged = new List<Type>();
                        }
                        this.merged.Add(rightsType);
                    }
                }
            }
        }
    }
}
