/*
 * Represents a demand for rights, expressed either as grant and deny bit masks or as an
 * unrestricted state, checked against the current user's roles. Demand calls CheckDemand, which
 * either looks for an unrestricted role in configuration or asks the secured object for the
 * permission its roles hold. It then tests the request against that permission with IsSubsetOf.
 * Copy, Intersect and Union combine the masks bitwise, and ToXml and FromXml store state, grant
 * and deny as attributes.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Telerik.Security.Resources;

namespace Telerik.Security.Permissions
{
	public class ApplicationPermission : IPermission, ISecurityEncodable, IUnrestrictedPermission
	{
		public ApplicationPermission()
		{
			state = PermissionState.None;
		}
			
		public ApplicationPermission(PermissionState state)
		{
			this.state = state;
		}
		
		public ApplicationPermission(ISecured securedObject, int requestRights)
		{
			this.secured = securedObject;
			this.grant = requestRights;
		}		

		public ApplicationPermission(int grant, int deny)
		{
			this.grant = grant;
			this.deny = deny;
		}
		
		private PermissionState state;
		private ISecured secured;
		private int grant;
		private int deny;
		
		public int Grant 
		{
			get { return grant; }
			set { grant = value; }
		}
		
		public int Deny 
		{
			get { return deny; }
			set { deny = value; }
		}
		
		public bool IsUnrestricted()
		{
			return PermissionState.Unrestricted == state;
		}

		public virtual void Demand()
		{
			if (!CheckDemand())
			{
				ThrowSecurityException();
			}
		}	
		
		public virtual bool CheckDemand(int rights)
		{
			// Stores the rights on this instance, so they replace grant for later calls as well.
			grant = rights;
			return CheckDemand();
		}
		
		public virtual bool CheckDemand()
		{
			// An unrestricted request passes only if some current role is unrestricted in
			// configuration; the secured object is not consulted.
			if (IsUnrestricted())
			{
				foreach (string roleName in UserManager.GetCurrentUserRoles())
				{
					if (Telerik.Security.Configuration.ConfigHelper.IsRoleUnrestricted(roleName))
					{
						return true;
					}
				}
				return false;
			}
			
			ApplicationPermission target = null;
			if (secured != null)
			{
				// The owner of an owned object passes whatever the rights, with names compared
				// ignoring case.
				if (secured is IOwnership)
				{
					IPrincipal currentUser = UserManager.GetCurrentUser();
					if (currentUser != null && currentUser.Identity.Name.Equals(((IOwnership)secured).Owner, StringComparison.CurrentCultureIgnoreCase))
					{
						return true;
					}
				}
				// With no secured object the target stays null, and IsSubsetOf then passes only an
				// empty, restricted request.
				target = secured.GetPermission(UserManager.GetCurrentUserRoles());
			}
			return IsSubsetOf(target);			
		}
		
		public virtual bool IsSubsetOf(ApplicationPermission target)
		{
			if (target == null)
			{
				return (!IsUnrestricted() && deny == 0 && grant == 0);
			}
			if (target.IsUnrestricted())
			{
				return true;
			}
			if (IsUnrestricted())
			{
				return false;
			}
			// A deny refuses the request when any requested bit is denied, and an empty request
			// against any deny. Grant 6 against deny 2 gives 6 & 2 = 2 and fails, while grant 4
			// against deny 2 gives 0 and goes on to the grant check.
			if (target.deny > 0 && ((grant & target.deny) != 0 || grant == 0))
			{
				return false;
			}
			// Passes when every requested bit is granted: grant 6 against a target grant of 7
			// gives 6 & ~7 = 0.
			if ((grant & ~target.grant) == 0)
			{
				return true;
			}
			return false;
		}
		
		bool IPermission.IsSubsetOf(IPermission target)
		{
			return IsSubsetOf((ApplicationPermission)target);
		}

		public virtual ApplicationPermission Copy()
		{
			ApplicationPermission clone = new ApplicationPermission();
			clone.state = state;
			clone.grant = grant;
			clone.deny = deny;
			// The secured object reference is shared with the copy, not cloned.
			clone.secured = secured;
			
			return clone;
		}
		
		IPermission IPermission.Copy()
		{
			return Copy();
		}
		
		public virtual ApplicationPermission Intersect(ApplicationPermission target)
		{
			if (target == null)
			{
				return null;
			}
			
			// Only exactly the same type can be combined, so mixing a subclass with the base class
			// throws.
			if (!target.GetType().Equals(GetType()))
			{
				throw new ArgumentException(Messages.E0000, GetType().FullName);
			}

			ApplicationPermission clone = this.Copy();			
			// PermissionState is 0 for None and 1 for Unrestricted. AND therefore keeps
			// Unrestricted only if both are, while the OR in Union keeps it if either is.
			clone.state = this.state & target.state;
			clone.grant = this.grant & target.grant;
			clone.deny = this.deny & target.deny;
			
			return clone;
		}
		
		IPermission IPermission.Intersect(IPermission target)
		{
			return Intersect((ApplicationPermission)target);
		}

		public virtual ApplicationPermission Union(ApplicationPermission target)
		{
			ApplicationPermission clone = this.Copy();
			
			if (target == null)
			{
				return clone;
			}
			
			if(!target.GetType().Equals(GetType()))
			{
				throw new ArgumentException(Messages.TargetTypeMustBeTheSame, GetType().FullName);
			}
			
			clone.state = state | target.state;
			clone.grant = grant | target.grant;
			clone.deny = deny | target.deny;
			return clone;
		}	
		
		IPermission IPermission.Union(IPermission target)
		{
			return Union((ApplicationPermission)target);
		}

		public void FromXml(SecurityElement e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Each attribute is optional, and a missing one leaves the current value. Malformed
			// values throw from the parse calls.
			string s = e.Attribute("state");
			if (s != null)
			{
				state = (PermissionState)Enum.Parse(typeof(PermissionState), s);
			}
			s = e.Attribute("grant");
			if (s != null)
			{
				grant = Int32.Parse(s);
			}
			s = e.Attribute("deny");
			if (s != null)
			{
				deny = Int32.Parse(s);
			}
		}

		public SecurityElement ToXml()
		{
			SecurityElement element = new SecurityElement("IPermission");
			Type type = this.GetType();
			System.Text.StringBuilder sb = new System.Text.StringBuilder(type.Assembly.ToString());
			// SecurityElement rejects double quotes in attribute values, so the assembly's display
			// name has them swapped for single quotes.
			sb.Replace('"', '\'');
			element.AddAttribute("class", type.FullName + ", " + sb);
			element.AddAttribute("version", "1");
			element.AddAttribute("state", state.ToString());
			element.AddAttribute("grant", grant.ToString());
			element.AddAttribute("deny", deny.ToString());
			return element;
		}
		
		protected virtual void ThrowSecurityException()
		{
			System.Reflection.AssemblyName assemblyName = null;
			System.Security.Policy.Evidence evidence = null;
			// Assembly details are gathered on a best-effort basis. Failures are ignored so that
			// the security exception is still thrown.
			try
			{
				System.Reflection.Assembly asm = System.Reflection.Assembly.GetCallingAssembly();
				assemblyName = asm.GetName();

				if (asm != System.Reflection.Assembly.GetExecutingAssembly())
				{
					evidence = asm.Evidence;
				}
			}
			catch
			{
			}
			// This permission is reported as both the demanded permission and the one that failed.
			throw new SecurityException(Messages.E0004, 
										assemblyName, 
										null, 
										null, 
										null, 
										SecurityAction.Demand, 
										this, 
										this, 
										evidence);
		}
	}
}
