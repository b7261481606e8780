/*
 * Marks a property as a right and carries the text used for its display name. The Rights scan
 * records one attribute per marked property, and the virtual DisplayName lets a subclass turn that
 * text into something else.
 */
using System;

using Telerik.Security.Resources;

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Marks properties containing Rights values, providing UI display names for them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RightValueAttribute : Attribute
    {
        /// <summary>
        /// Text passed to the constructor, returned unchanged unless DisplayName is overridden.
        /// </summary>
        string displayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="RightValueAttribute"/> class.
        /// </summary>
        /// <param name="displayName">The display name to use for the marked property.</param>
        public RightValueAttribute(string displayName) 
        {
            this.displayName = displayName;
        }

        /// <summary>
        /// Gets the display name for the marked property. Should be overrided in a derived class to include any <see cref="System.Resources.ResourceManager"/>
        /// support as required. The default implementation returns the same value as was passed in the constructor.
        /// </summary>
        public virtual string DisplayName
        {
            get { return this.displayName; }
        }
    }
}
