// Stands in for the host's reflection helpers (Telerik.Utilities.Reflection): reads a named property of an object
// and compares two objects by that property, ascending or descending.
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Telerik.Utilities.Reflection
{
    public interface IPropertyAccessor
    {
        object GetValue(object target);
    }

    public class PropertyAccessor : IPropertyAccessor
    {
        private PropertyInfo property;

        public PropertyAccessor(Type type, string propertyName)
        {
            property = type.GetProperty(propertyName);
            if (property == null)
                throw new ArgumentException("No property " + propertyName + " in " + type.FullName, "propertyName");
        }

        public object GetValue(object target)
        {
            return property.GetValue(target, null);
        }
    }

    public class ObjectPropertyComparer : IComparer
    {
        private IPropertyAccessor accessor;
        private ListSortDirection direction;

        public ObjectPropertyComparer(IPropertyAccessor accessor, ListSortDirection direction)
        {
            this.accessor = accessor;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            int result = Comparer.Default.Compare(accessor.GetValue(x), accessor.GetValue(y));
            return direction == ListSortDirection.Descending ? -result : result;
        }
    }
}
