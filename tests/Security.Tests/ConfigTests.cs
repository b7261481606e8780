/*
 * Checks, inside the hosted application, that the security section names "Host" as the provider
 * and that "administrators" is the only unrestricted role.
 */
using Telerik.Security;
using Telerik.Security.Configuration;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        [Fact]
        public void Section_GivesProvidersNameAndUnrestrictedRoles()
        {
            Hosted.Run(() =>
            {
                Assert.Equal("Host", ConfigHelper.Handler.CmsProvidersName);
                Assert.Equal("Host", new UserManager().MembershipProvider.Name);
                Assert.Equal(new[] { "administrators" }, new UserManager().GetUnrestrictedRoles());
                // The lookup ignores case: "Administrators" passes even though the list holds
                // "administrators".
                Assert.True(ConfigHelper.IsRoleUnrestricted("Administrators"));
                Assert.False(ConfigHelper.IsRoleUnrestricted("auditors"));
                Assert.False(ConfigHelper.IsRoleUnrestricted("editors"));
            });
        }
    }
}
