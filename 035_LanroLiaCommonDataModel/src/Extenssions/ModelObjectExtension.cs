/*
 * Assigns a public property on a ModelObject or ModelObjectReference by name at runtime through
 * reflection. Both extension methods hand off to one shared helper, which picks the first matching
 * property and sets it.
 */
using System;
using System.Linq;
using System.Reflection;

namespace LanroLia.Common.Data.Model.Extenssions
{
    public static class ModelObjectExtension
    {
        public static void SetDynamicProperty(this ModelObject modelObject, string propertyName, object value, Type propertyType = null)
        {
            SetDynamicPropertyInternal(modelObject, propertyName, value, propertyType);
        }

        public static void SetDynamicProperty(this ModelObjectReference modelObjectReference, string propertyName, object value, Type propertyType = null)
        {
            SetDynamicPropertyInternal(modelObjectReference, propertyName, value, propertyType);
        }
        private static void SetDynamicPropertyInternal(Object model, string propertyName, object value, Type propertyType = null)
        {
            // Any exception, such as a value the property type can't accept or a setter that
            // throws, is swallowed, so the caller gets no error.
            try
            {
                var q = model.GetType().GetProperties().Where(p => p.Name == propertyName);
                if (propertyType != null)
                {
                    // Comparing full type names tells apart same-named properties of different
                    // types, as when a derived class hides a base property.
                    q = q.Where(p => p.PropertyType.FullName == propertyType.FullName);
                }
                var pi = q.FirstOrDefault();
                // With no match, nothing is set.
                if (pi != null)
                {
                    pi.SetValue(model, value, null);
                }
            }
            catch
            { }

        }
    }
}
