/*
 * Reflection helpers that select a type's public properties by the attributes on them. One helper
 * takes a single attribute type and filters with a predicate on each attribute instance; the other
 * takes several attribute types and matches any of them.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers;

using System.Reflection;

using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions
{
    public static class CustomReflection
    {
        public static IEnumerable<PropertyInfo> GetPropertiesByAttribute(
            Type objType, 
            Type attributeType, 
            Func<object, bool> WhereAttribute)
        {
            return objType
                .GetProperties()
                .Where(p => p.GetCustomAttributes(attributeType, false).Any(WhereAttribute));
        }

        public static IEnumerable<PropertyInfo> GetPropertiesByAttributes(
            Type objType,
            IEnumerable<Type> attributesTypes)
        {
            return objType
                .GetProperties()
                .Where(p => PropertyContainsAttributes(p, attributesTypes));
        }
        private static bool PropertyContainsAttributes(
            PropertyInfo property,
            IEnumerable<Type> attributesTypes)
        {
            // An empty type list matches no property. A property carrying two attributes of one
            // listed type makes GetCustomAttribute throw AmbiguousMatchException.
            return attributesTypes.Any(attr => property.GetCustomAttribute(attr) != null);
        }
    }
}
