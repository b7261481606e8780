using System;

using Telerik.Cms.Web.UI;

namespace Telerik.Security
{
    /// <summary>
    /// Marks properties which should be secured in the management interface, and allows configuring
    /// a custom name for the feature, overriding the default behavior (and pretty formatting)
    /// for features with names in a Camel Case format.
    /// </summary>
    [Obsolete("Use Telerik.Security.SecuredAttribute instead.")]
    [AttributeUsage(AttributeTargets.Property)]
    public class SecuredAttrebute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecuredAttrebute"/> class.
        /// </summary>
        public SecuredAttrebute() { }
    }
}
