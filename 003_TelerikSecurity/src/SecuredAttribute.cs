/*
 * Marker attribute without data, allowed only on properties.
 */
using System;
namespace Telerik.Security
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SecuredAttribute : System.Attribute
	{
		public SecuredAttribute() {}
	}
}
