// The object the example secures and hands to PermissionSet and ServicesPermissionSet: grant/deny per role kept in
// memory, the rights it offers, and an owner.
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Telerik.Security.Configuration;
using Telerik.Security.Permissions;

namespace Telerik.Security.Example
{
    using ISecured = Telerik.Security.Permissions.ISecured;

    public class SecuredItem : ISecured, IServiceName, IOwnership
    {
        private Dictionary<string, ApplicationPermission> permissions = new Dictionary<string, ApplicationPermission>(StringComparer.OrdinalIgnoreCase);
        private Rights rights;

        public SecuredItem(string serviceName, Rights rights)
        {
            ID = Guid.NewGuid();
            ServiceName = serviceName;
            this.rights = rights;
        }

        public Guid ID { get; private set; }
        public string ServiceName { get; private set; }
        public string Owner { get; set; }
        public bool InheritsPermissions { get; set; }
        public ISecured Parent { get; set; }

        public string SecurityProviderName
        {
            get { return "Host"; }
        }

        public IDictionary<string, ApplicationPermission> Permissions
        {
            get { return permissions; }
        }

        public Rights GetRights()
        {
            return rights;
        }

        // The first of the roles that is unrestricted in telerik/security or has an entry decides; with none of
        // them, the permission grants and denies nothing.
        public ApplicationPermission GetPermission(params string[] roles)
        {
            ApplicationPermission permission;
            foreach (string role in roles)
            {
                if (ConfigHelper.IsRoleUnrestricted(role))
                    return new ApplicationPermission(PermissionState.Unrestricted);
                if (permissions.TryGetValue(role, out permission))
                    return permission;
            }
            return new ApplicationPermission(0, 0);
        }

        public void SetPermissions(int grant, int deny, params string[] roles)
        {
            foreach (string role in roles)
                permissions[role] = new ApplicationPermission(grant, deny);
        }

        // What the example's page secures: its pages (the CRUD rights) and two services with one right each.
        public static readonly SecuredItem Pages = new SecuredItem("Pages", CrudRights.Instance);
        public static readonly ISecured[] Services = { new SecuredItem("Mail service", new DynamicRights("Use")), new SecuredItem("Search", new DynamicRights("Use")) };
    }
}
