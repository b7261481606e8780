/*
 * Base for modules that take part in security management. Each subclass names a main secured
 * object and a keyed set of secured objects, and CanCreate tests the current user's permission
 * against that set.
 */
using System.Collections.Generic;

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Marks a <see cref="WebModule"/> or derived class as requiring security management in the web management interface.
    /// </summary>
    public abstract class SecuredModule : WebModule, ISecuredModule
    {
        /// <summary>
        /// Gets the main <see cref="ISecured"/> instance used for this module.
        /// </summary>
        public abstract ISecured SecurityRoot { get; }

        /// <summary>
        /// Gets a key-value pair of <see cref="ISecured"/> instances, which together make up the whole security hierarchy
        /// for this module.
        /// </summary>
        public abstract IDictionary<string, ISecured> SecurityRoots { get; }


        /// <summary>
        /// Checks whether the current user can create elements from the backend based on the security feature rights in this module.
        /// </summary>
        /// <returns>true if the current user has permission to create elements, otherwise false.</returns>
        public virtual bool CanCreate()
        {
            // Returns true at the first feature that defines at least one right and passes a
            // demand for View and Create together (mask 1 | 2 = 3). Features with no right keys
            // are skipped, and an empty set gives false.
            foreach (ISecured feature in this.SecurityRoots.Values)
            {
                Rights rights = feature.GetRights();

                if (rights.Keys.Count > 0)
                {
                    ApplicationPermission permission = new ApplicationPermission(feature, CrudRights.View | CrudRights.Create);

                    if (permission.CheckDemand())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
