/*
 * Represents a demand for bit-flag rights and decides whether the current user meets it.
 * CheckDemand takes one of three paths. An unrestricted permission passes if any of the user's
 * roles is configured as unrestricted. For an ownable secured object, the owner passes when only
 * owner-level rights are requested. Otherwise the secured object's permission for the user's roles
 * is fetched, and IsSubsetOf compares the requested grant against it. Demand wraps that check and
 * throws a SecurityException on failure, while Copy, Intersect, Union and the XML methods let the
 * object take part in the IPermission model.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.Security.Policy;
using System.Text;

using Telerik.Security.Resources;

namespace Telerik.Security
{
	[Obsolete("Use Telerik.Permissions.ApplicationPermission instead.")]
	public class AccessPermission : IPermission, ISecurityEncodable, IUnrestrictedPermission
	{
		public AccessPermission()
		{
			this.state = PermissionState.None;
		}

		public AccessPermission(PermissionState state)
		{
			this.state = state;
		}

		/// <summary>
		/// Ties the check to an object; requestRights becomes the grant that CheckDemand asks that
		/// object for.
		/// </summary>
		public AccessPermission(ISecured securedObject, int requestRights)
		{
			this.secured = securedObject;
			this.grant = requestRights;
		}

		public AccessPermission(int grant, int deny)
		{
			this.grant = grant;
			this.deny = deny;
		}

		#region Public Properties
		public virtual int Grant
		{
			get {return this.grant;}
			set {this.grant = value;}
		}

		public virtual int Deny
		{
			get {return this.deny;}
			set {this.deny = value;}
		}

		public ISecured SecuredObject
		{
			get {return this.secured;}
			set {this.secured = value;}
		}
		#endregion

		#region Public Methods
		public bool IsUnrestricted()
		{
			return (PermissionState.Unrestricted == this.state);
		}

		public virtual void Demand()
		{
			if (!this.CheckDemand())
			{
				this.ThrowSecurityException();
			}
		}

		/// <summary>
		/// Overwrites the stored grant before checking, so later calls to CheckDemand() or Demand
		/// on this instance request these rights too.
		/// </summary>
		public virtual bool CheckDemand(int rights)
		{
			this.grant = rights;
			return this.CheckDemand();
		}

		public virtual bool CheckDemand()
		{
			if (this.IsUnrestricted())
			{
				//check if any of the roles has unrestricted access
                foreach (var role in UserManager.GetCurrentUserRoles())
                {                    
                    if (Configuration.ConfigHelper.IsRoleUnrestricted(role))
                        return true;
                }
                return false;
			}

			// Stays null when no secured object is set, so IsSubsetOf then passes only for a
			// restricted request with grant 0 and deny 0.
			AccessPermission acc = null;

			if (this.secured != null)
			{
				//if requested rights are only for ownership and the object is ownable
				if (((this.grant & ~ownerGrantMask) == 0) && (this.secured is Telerik.Security.Permissions.IOwnership))
				{
				    //check if the current user is owner
				    var user = UserManager.GetCurrentUser();
				    // Reached only when no requested bit lies outside ownerGrantMask and the
				    // object implements IOwnership. The owner string is compared with the identity
				    // name ignoring case under the current culture. A null current user falls
				    // through to the role check.
				    if (user != null && user.Identity.Name.Equals(((Telerik.Security.Permissions.IOwnership)this.secured).Owner, StringComparison.CurrentCultureIgnoreCase))
				    {
				        return true;
				    }
                }
				// Non-owners, and requests with bits beyond the owner mask, fall back to the
				// rights the object grants to the user's roles.
				acc = this.secured.GetPermission(UserManager.GetCurrentUserRoles());
			}

			return this.IsSubsetOf(acc);
		}


		/// <summary>
		/// A denied bit blocks whenever it is requested: requesting 6 against deny 6 or deny 2
		/// fails, while requesting 4 against deny 2 gives 4 &amp; 2 = 0, so the grant test
		/// decides. That test passes when all requested bits are granted, e.g. 6 &amp; ~14 = 0. A
		/// request with grant 0 fails against any target whose deny is positive.
		/// </summary>
		public virtual bool IsSubsetOf(AccessPermission target)
		{
			if (target == null)
				return (!this.IsUnrestricted()) && (this.deny == 0) && (this.grant == 0);
			if (target.IsUnrestricted())
				return true;
			if (this.IsUnrestricted())
				return false;
			if (target.deny > 0 && ((this.grant & target.deny) != 0 || this.grant == 0))
				return false;
			if ((this.grant & ~target.grant) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Casts directly, so a target of another IPermission type raises InvalidCastException,
		/// while null reaches the null case.
		/// </summary>
		bool IPermission.IsSubsetOf(IPermission target)
		{
			return this.IsSubsetOf((Telerik.Security.AccessPermission)target);
		}

		
		/// <summary>
		/// Built through CreateNewInstance so a subclass gets its own type back; the secured object
		/// is not carried over.
		/// </summary>
		public virtual AccessPermission Copy()
		{
			AccessPermission newPerm = CreateNewInstance();
			newPerm.state = this.state;
			newPerm.grant = this.grant;
			newPerm.deny = this.deny;

			return newPerm;
		}
		

		protected virtual AccessPermission CreateNewInstance()
		{
			return new AccessPermission();
		}

		IPermission IPermission.Copy()
		{
			return this.Copy();
		}
		
		
		public virtual AccessPermission Intersect(AccessPermission target)
		{
			if (target == null)
				return null;
			AccessPermission newPerm = this.Copy();
			// PermissionState is combined bitwise, so the result is Unrestricted only when both
			// inputs are.
			newPerm.state = this.state & target.state;
			newPerm.grant = this.grant & target.grant;
			newPerm.deny = this.deny & target.deny;

			return newPerm;
		}
		IPermission IPermission.Intersect(IPermission target)
		{
			return this.Intersect((Telerik.Security.AccessPermission)target);
		}
		
		public virtual AccessPermission Union(AccessPermission target)
		{
			AccessPermission newPerm = this.Copy();
			if (target == null)
				return newPerm;

			// Bitwise OR makes the result Unrestricted when either input is, and merges both grant
			// and deny masks.
			newPerm.state = this.state | target.state;
			newPerm.grant = this.grant | target.grant;
			newPerm.deny = this.deny | target.deny;

			return newPerm;
		}
		IPermission IPermission.Union(IPermission target)
		{
			return this.Union((Telerik.Security.AccessPermission)target);
		}

		public void FromXml(SecurityElement e)
		{
			if (e == null)
				throw new ArgumentNullException("e");
			// A missing attribute leaves the current value untouched; malformed text makes
			// Enum.Parse or Int32.Parse throw.
			string s = e.Attribute("state");
			if (s != null)
			{
				this.state = (PermissionState)Enum.Parse(typeof(PermissionState), s);
			}

			s = e.Attribute("grant");
			if (s != null)
			{
				this.grant = Int32.Parse(s);
			}

			s = e.Attribute("deny");
			if (s != null)
			{
				this.deny = Int32.Parse(s);
			}
		}

		public SecurityElement ToXml()
		{
			SecurityElement e = new SecurityElement("IPermission");
			Type type = this.GetType();
			StringBuilder sb = new StringBuilder(type.Assembly.ToString());
			// Double quotes in the assembly display name become single quotes before it is placed
			// in the class attribute.
			sb.Replace('"', '\'');
			e.AddAttribute("class", type.FullName + ", " + sb);
			e.AddAttribute("version", "1");
			e.AddAttribute("state", this.state.ToString());
			e.AddAttribute("grant", this.grant.ToString());
			e.AddAttribute("deny", this.deny.ToString());
			return e;
		}
		#endregion

		#region protected Methods
		protected virtual void ThrowSecurityException()
		{
			AssemblyName asmname = null;
			Evidence ev = null;

			// Failures while inspecting the calling assembly are swallowed so the
			// SecurityException below is still thrown; evidence is attached only when that
			// assembly is not this one.
			try
			{
				Assembly asm = Assembly.GetCallingAssembly();
				asmname = asm.GetName();
				if (asm != Assembly.GetExecutingAssembly())
					ev = asm.Evidence;
			}
			catch {}
			throw new SecurityException(Messages.E0004, asmname, null, null, null, SecurityAction.Demand, this, this, ev);
		}
		#endregion

		#region Protected members
		/// <summary>
		/// Requests with any bit outside this mask never take the owner shortcut in CheckDemand.
		/// </summary>
		private const int ownerGrantMask = 303;
		private PermissionState state;
		protected ISecured secured;
		private int grant;
		private int deny;
		#endregion Protected members
	}
}
