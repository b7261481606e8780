/*
 * Strips a domain prefix before looking up a directory user: everything up to and including the
 * first backslash is dropped, so "DOMAIN\name" is looked up as "name". A name without a backslash
 * passes unchanged to the base ActiveDirectoryMembershipProvider.
 */
using System;
using System.Configuration.Provider;
using System.DirectoryServices;
using System.Web;
using System.Web.Configuration;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Configuration.Internal;

using Nolics.ORMapper.Base;
using Telerik.DataAccess.AspnetProviders;

namespace Telerik.Security.ActiveDirectory
{
    public class TelerikADMembershipProvider : ActiveDirectoryMembershipProvider
    {

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            // A null username throws here.
            int index = username.IndexOf('\\');
            string un = String.Empty;
            if (index != -1)
            {
                un = username.Substring(index + 1);
            }
            else
            {
                un = username;
            }

            return base.GetUser(un, userIsOnline);
        }

    }
}
