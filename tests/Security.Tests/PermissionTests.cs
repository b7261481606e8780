/*
 * Exercises the permission classes. It covers ApplicationPermission demands on a secured item by
 * its owner and by others, subset, union, intersection and the XML round trip, the rights catalogs
 * CrudRights and DynamicRights, and the older AccessPermission. Tests that depend on the current
 * user or on configuration run through Hosted.Run, while pure set arithmetic runs directly. The
 * demand test swaps Thread.CurrentPrincipal and restores it in finally, so a failed assertion
 * can't leak a user into later tests.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using Telerik.Security.Example;
using Telerik.Security.Permissions;
using Xunit;

namespace Tests
{
    // Permissions on the example's secured object, rights and their names.
    public class PermissionTests
    {
        /// <summary>
        /// A minimal module whose roots come from a dictionary the test fills; its single
        /// SecurityRoot is null.
        /// </summary>
        class Module : SecuredModule
        {
            public IDictionary<string, ISecured> Roots = new Dictionary<string, ISecured>();
            public override ISecured SecurityRoot { get { return null; } }
            public override IDictionary<string, ISecured> SecurityRoots { get { return Roots; } }
        }

        [Fact]
        public void Demand_OnSecuredObject_OwnerPassesOthersNeedGrants()
        {
            Hosted.Run(() =>
            {
                SecuredItem item = new SecuredItem("Report", CrudRights.Instance) { Owner = "olga" };
                Module module = new Module();
                module.Roots["report"] = item;
                IPrincipal previous = Thread.CurrentPrincipal;
                try
                {
                    // The identity "OLGA" differs in case from the Owner "olga", yet the Delete
                    // demand passes, so the owner check ignores case.
                    Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("OLGA"), new string[0]);
                    new ApplicationPermission(item, CrudRights.Delete).Demand();
                    Assert.True(module.CanCreate());
                    Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("otto"), new string[0]);
                    // CheckDemand returns false where Demand throws a SecurityException.
                    Assert.False(new ApplicationPermission(item, CrudRights.View).CheckDemand());
                    Assert.Equal("Request for the permission failed: the current user does not have the required rights.",
                        Assert.Throws<SecurityException>(() => new ApplicationPermission(item, CrudRights.View).Demand()).Message);
                    Assert.False(module.CanCreate());
                    // A user with no roles fails an unrestricted demand, while an empty permission
                    // asks for nothing and passes.
                    Assert.False(new ApplicationPermission(PermissionState.Unrestricted).CheckDemand());
                    Assert.True(new ApplicationPermission().CheckDemand());
                }
                finally
                {
                    Thread.CurrentPrincipal = previous;
                }
            });
        }

        // What CheckDemand decides once it has the permission of the user's roles.
        [Fact]
        public void IsSubsetOf_GrantDenyAndUnrestricted()
        {
            // Grants View and Modify and denies Delete; the requests below are tested against it.
            ApplicationPermission granted = new ApplicationPermission(CrudRights.View | CrudRights.Modify, CrudRights.Delete);
            Assert.True(new ApplicationPermission(CrudRights.View | CrudRights.Modify, 0).IsSubsetOf(granted));
            Assert.False(new ApplicationPermission(CrudRights.View | CrudRights.Create, 0).IsSubsetOf(granted));
            Assert.False(new ApplicationPermission(CrudRights.Delete, 0).IsSubsetOf(granted));
            // A right that is both granted and denied counts as denied.
            Assert.False(new ApplicationPermission(CrudRights.View | CrudRights.Delete, 0).IsSubsetOf(new ApplicationPermission(CrudRights.View | CrudRights.Delete, CrudRights.Delete)));
            Assert.False(new ApplicationPermission(0, 0).IsSubsetOf(new ApplicationPermission(0, CrudRights.Delete)));
            Assert.True(new ApplicationPermission(CrudRights.Delete, 0).IsSubsetOf(new ApplicationPermission(PermissionState.Unrestricted)));
            Assert.False(new ApplicationPermission(PermissionState.Unrestricted).IsSubsetOf(granted));
            // A null target is never a superset.
            Assert.False(new ApplicationPermission(CrudRights.View, 0).IsSubsetOf(null));
        }

        [Fact]
        public void Permissions_UnionIntersectCopyAndXml()
        {
            // Union ORs both parts (grant 3|6 = 7, deny 8|24 = 24); intersection ANDs them (grant
            // 3&6 = 2, deny 8&24 = 8).
            ApplicationPermission a = new ApplicationPermission(3, 8), b = new ApplicationPermission(6, 24);
            ApplicationPermission union = a.Union(b), intersection = a.Intersect(b);
            Assert.Equal(new[] { 7, 24, 2, 8 }, new[] { union.Grant, union.Deny, intersection.Grant, intersection.Deny });
            Assert.True(a.Union(new ApplicationPermission(PermissionState.Unrestricted)).IsUnrestricted());
            Assert.False(a.Intersect(new ApplicationPermission(PermissionState.Unrestricted)).IsUnrestricted());
            // Intersecting with null gives null, while a union with null keeps a's values.
            Assert.Null(a.Intersect(null));
            Assert.Equal(3, a.Union(null).Grant);

            ApplicationPermission copy = new ApplicationPermission();
            // A copy sent through ToXml and FromXml keeps grant 3 and deny 8, and a bounded
            // permission writes state "None".
            copy.FromXml(a.Copy().ToXml());
            Assert.Equal(new[] { 3, 8 }, new[] { copy.Grant, copy.Deny });
            Assert.Equal("None", a.ToXml().Attribute("state"));
        }

        [Fact]
        public void Rights_ValuesAndNames()
        {
            CrudRights crud = CrudRights.Instance;
            // Each right's value is 2 raised to its position in Keys.
            Assert.Equal(crud.Keys.IndexOf("Modify"), (int)Math.Log(crud.GetValue("Modify"), 2));
            Assert.Equal("Change permissions", crud.GetName("ChangePermissions"));
            Assert.Throws<ArgumentException>(() => crud.GetValue("Print"));

            DynamicRights dynamic = new DynamicRights("Read", "Write");
            // DynamicRights numbers its keys 1, 2 in order; GetName(int) takes a position from 0,
            // so 1 gives "Write".
            Assert.Equal(new[] { 1, 2 }, new[] { dynamic.GetValue("Read"), dynamic.GetValue("Write") });
            Assert.Equal("Write", dynamic.GetName(1));
            // The merge keeps CrudRights' values and names, adds Print with its own display name,
            // and records the merged type.
            DynamicRights named = new DynamicRights(crud, new KeyValuePair<string, string>("Print", "Print it"));
            Assert.Equal(new[] { "Print it", "View" }, new[] { named.GetName("Print"), named.GetName("View") });
            Assert.Equal(2, named.GetValue("View"));
            Assert.Equal(new[] { typeof(CrudRights) }, named.MergedTypes);
        }

        [Fact]
        public void AccessPermission_OlderPermissionKeepsTheRules()
        {
            Hosted.Run(() =>
            {
                // Grant 5, deny 8: a request of 4 fits, 8 is denied, and 12 (4|8) fails because of
                // the denied 8.
                Telerik.Security.AccessPermission granted = new Telerik.Security.AccessPermission(5, 8);
                Assert.True(new Telerik.Security.AccessPermission(4, 0).IsSubsetOf(granted));
                Assert.False(new Telerik.Security.AccessPermission(8, 0).IsSubsetOf(granted));
                Assert.False(new Telerik.Security.AccessPermission(12, 0).IsSubsetOf(new Telerik.Security.AccessPermission(12, 8)));
                // Union 5|2 gives 7; intersection 5&2 gives 0.
                Assert.Equal(new[] { 7, 0 }, new[] { granted.Union(new Telerik.Security.AccessPermission(2, 0)).Grant, granted.Intersect(new Telerik.Security.AccessPermission(2, 0)).Grant });
                Assert.True(new Telerik.Security.AccessPermission().CheckDemand());
                Assert.Throws<SecurityException>(() => new Telerik.Security.AccessPermission(PermissionState.Unrestricted).Demand());
            });
        }
    }
}
