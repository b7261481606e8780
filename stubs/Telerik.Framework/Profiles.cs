// Stands in for the host's profile store (Telerik.DataAccess.AspnetProviders): the entities Profile (one per user id)
// and UserMetaInfo (one stored property value), and TelerikProfileProvider, which keeps a member's profile under
// the member's ProviderUserKey. Lookups of profiles by age or name are not called here and throw NotSupportedException.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Web.Profile;
using System.Web.Security;
using Nolics.ORMapper.Base;

namespace Telerik.DataAccess.AspnetProviders
{
    public enum MetaValueTypes { String, Int32, Boolean, Double, DateTime }

    public class Profile : OdbClass
    {
        private Collection<UserMetaInfo> metaData = new Collection<UserMetaInfo>();

        public Profile(Guid userId)
        {
            UserId = userId;
        }

        public Guid UserId { get; private set; }
        public DateTime LastUpdatedDate { get; set; }
        public Collection<UserMetaInfo> MetaData { get { return metaData; } }
        public Collection<UserMetaInfo> MetaData_static { get { return metaData; } }

        protected override object PrimaryKey { get { return UserId; } }
    }

    public class UserMetaInfo : OdbClass
    {
        public Guid UserId { get; set; }
        public string PropertyName { get; set; }
        public object Value { get; set; }
        public MetaValueTypes ValueType { get; set; }

        protected override object PrimaryKey { get { return UserId + "/" + PropertyName; } }

        // A value row lives in its profile's MetaData.
        protected internal override void Save()
        {
            Profile profile = (Profile)LoadByPrimaryKey(new Profile(UserId));
            if (profile == null)
                return;
            if (IsDeleted)
                profile.MetaData.Remove(this);
            else if (!profile.MetaData.Contains(this))
                profile.MetaData.Add(this);
        }
    }

    public class TelerikProfileProvider : ProfileProvider
    {
        public override string ApplicationName { get; set; }

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            ApplicationName = config["applicationName"];
            config.Remove("applicationName");
            base.Initialize(name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
                values.Add(new SettingsPropertyValue(property));
            Profile profile = Load((string)context["UserName"]);
            if (profile != null)
                foreach (UserMetaInfo meta in profile.MetaData)
                    if (values[meta.PropertyName] != null)
                        values[meta.PropertyName].PropertyValue = meta.Value;
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection properties)
        {
            MembershipUser user = Membership.GetUser((string)context["UserName"]);
            if (user == null)
                return;
            Transaction tr = new Transaction();
            Profile profile = Load(user.UserName);
            if (profile == null)
                tr.Create(profile = new Profile((Guid)user.ProviderUserKey));
            else
                tr.Join(profile);
            profile.LastUpdatedDate = DateTime.UtcNow;
            foreach (SettingsPropertyValue value in properties)
            {
                if (!value.IsDirty)
                    continue;
                UserMetaInfo meta = profile.MetaData.FirstOrDefault(m => m.PropertyName == value.Name);
                if (meta == null)
                    tr.Create(meta = new UserMetaInfo { UserId = profile.UserId, PropertyName = value.Name });
                else
                    tr.Join(meta);
                meta.Value = value.PropertyValue;
            }
            tr.Commit();
        }

        public override int DeleteProfiles(string[] usernames)
        {
            Transaction tr = new Transaction();
            int deleted = 0;
            foreach (string name in usernames)
            {
                Profile profile = Load(name);
                if (profile != null)
                {
                    tr.Join(profile);
                    profile.Delete();
                    deleted++;
                }
            }
            tr.Commit();
            return deleted;
        }

        public override int DeleteProfiles(ProfileInfoCollection profiles)
        {
            return DeleteProfiles(profiles.Cast<ProfileInfo>().Select(p => p.UserName).ToArray());
        }

        private static Profile Load(string username)
        {
            MembershipUser user = String.IsNullOrEmpty(username) ? null : Membership.GetUser(username);
            return user == null ? null : (Profile)OdbClass.LoadByPrimaryKey(new Profile((Guid)user.ProviderUserKey));
        }

        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
        public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
    }
}
