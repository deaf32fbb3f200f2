/*
 * Uses reflection over the loaded assemblies to find types by attribute or by base class. Both
 * searches keep only classes that are not generic, not imported, not interfaces and not private
 * nested types. ConvertToObject copies same-named member values from one object into a new object
 * of another type. It swallows every exception and returns whatever it has built so far.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace LanroLia.Utils
{
    public static class TypesHelper
    {
        /// <summary>
        /// Looks only in loaded, non-dynamic assemblies whose full name starts with "LanroLia";
        /// assemblies not loaded yet are missed.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAtt<TAttribute>(bool inherit = false) where TAttribute : Attribute
        {
            // GetAssemblies runs when the method is called, but the filtering is deferred until
            // the result is enumerated and runs again on each enumeration.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith("LanroLia") && !a.IsDynamic)
                .SelectMany(a => a.DefinedTypes, (a, t) => new { a, t })
                .Where(a => a.t.IsClass
                && !a.t.IsGenericType
                && !a.t.IsImport
                && !a.t.IsInterface
                && !a.t.IsNestedPrivate)
                .Select(a => a.t)
                .Where(tp => tp.IsDefined(typeof(TAttribute), inherit));
        }

        /// <summary>
        /// With an assembly given, every concrete class in it is searched; without one, only the
        /// LanroLia assemblies.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithBase<TBase>(this Assembly searchInAssembly) where TBase : class
        {
            IEnumerable<TypeInfo> query = null;
            // As an extension method, it can also be called statically with null to run the search
            // over all LanroLia assemblies.
            if (searchInAssembly != null)
            {
                query = searchInAssembly.DefinedTypes
                .Where(t => t.IsClass
                && !t.IsGenericType
                && !t.IsImport
                && !t.IsInterface
                && !t.IsNestedPrivate);
            }
            else
            {
                // This branch skips classes whose simple name equals TBase's, which drops TBase
                // itself. In the assembly branch, TBase passes IsAssignableFrom and is returned if
                // it is defined in that assembly.
                query = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith("LanroLia") && !a.IsDynamic)
                .SelectMany(a => a.DefinedTypes, (a, t) => new { a, t })
                .Where(a => a.t.IsClass
                && !a.t.IsGenericType
                && !a.t.IsImport
                && !a.t.IsInterface
                && !a.t.IsNestedPrivate
                && !a.t.Name.Equals(typeof(TBase).Name))
                .Select(a => a.t);
            }

            // The result is materialized, so the assemblies are scanned once per call.
            return query.Where(tp => typeof(TBase).IsAssignableFrom(tp))
                            .ToList();
        }

        /// <summary>
        /// Creates T2 with its public parameterless constructor. It then copies each readable
        /// public property of the source's runtime type onto a public property or field of T2 with
        /// the same name. Example: a source with Name = "a" and Size = 5, and a T2 with property
        /// Name and field Size, gives both values. A null source returns null. If reading the
        /// source properties fails, the T2 instance is returned with nothing copied.
        /// </summary>
        public static object ConvertToObject<T1, T2>(T1 convertFrom)
        {
            object convertedObj = null;
            try
            {
                var sourceType = convertFrom.GetType();
                convertedObj = Activator.CreateInstance(typeof(T2));
                var sourcePropsValueMap = sourceType
                             .GetProperties()
                             .ToDictionary(property => property.Name,
                                             property => property.GetValue(convertFrom, null));


                PropertyInfo[] destProperties = typeof(T2).GetProperties();
                List<FieldInfo> destPublicFields = typeof(T2).GetFields().ToList();


                // A value that cannot be set, such as a string into an int property or a
                // destination property with no setter, makes SetValue throw and is skipped.
                foreach (PropertyInfo destProperty in destProperties)
                {
                    if (sourcePropsValueMap.ContainsKey(destProperty.Name))
                    {
                        try
                        {
                            destProperty.SetValue(convertedObj, sourcePropsValueMap[destProperty.Name], null);
                        }
                        catch (Exception)
                        {
                        }

                    }
                }

                foreach (var field in destPublicFields)
                {
                    if (sourcePropsValueMap.ContainsKey(field.Name))
                    {
                        try
                        {
                            if (field.IsPublic)
                                field.SetValue(convertedObj, sourcePropsValueMap[field.Name]);
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            

            return convertedObj;
        }
    }
}
