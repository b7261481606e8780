/*
 * Treats the marked text as a resource key and returns the matching localized string from the
 * security message resources as the display name.
 */
using Telerik.Security.Resources;

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Marks properties containing Rights values, providing UI display names for them.
    /// </summary>
    /// <remarks>
    /// This class allows providing display names from localization resource dictionaries.
    /// </remarks>
    public class LocalRightAttribute : RightValueAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalRightAttribute"/> class.
        /// </summary>
        /// <param name="key">The resource key from which the display name will be extracted.</param>
        public LocalRightAttribute(string key) : base(key) { }

        /// <summary>
        /// Gets the display name for the marked property, as specified in the resource dictionary based on the key passed in the constructor.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Looked up on every read in the current UI culture; ResourceManager.GetString
                // returns null for a key it does not contain.
                return Messages.ResourceManager.GetString(base.DisplayName);
            }
        }
    }
}
