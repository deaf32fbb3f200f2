using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace LanroLia.Common.InterfaceProvider.Rest.Swagger
{
    /// <summary>
    /// Swagger ignored properties exclude filter implementation.
    /// </summary>
    /// <seealso cref="Swashbuckle.Swagger.ISchemaFilter" />
    public class ExcludeProperty : ISchemaFilter
    {
        /// <summary>
        /// Applies the specified model.
        /// </summary>
        /// <param name="schema">The model.</param>
        /// <param name="context">The schema context.</param>
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            // Schemas without properties, such as primitives, have nothing to exclude.
            if (schema?.Properties == null) return;
            // Get excluded properties
            var excludedProperties = context.Type.GetProperties().
                 Where(t => t.GetCustomAttribute<SwaggerIgnorePropertyAttribute>() != null);
            foreach (var excludedProperty in excludedProperties)
            {
                // Get model property in schema.Properties by name.
                var propertyToRemove =
                    schema.Properties.Keys.SingleOrDefault(x => x.ToLower() == this.GetPropertyName(excludedProperty).ToLower());
                if (propertyToRemove != null)
                {
                    schema.Properties.Remove(propertyToRemove);
                }
            }
        }
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <returns></returns>
        private string GetPropertyName(PropertyInfo propertyInfo)
        {
            // Check for DataMember attribute and use its name instead.
            var dataMemberAttribute =
                propertyInfo.GetCustomAttribute<DataMemberAttribute>();
            // A DataMember name, when set, is used instead of the property name; an empty name
            // falls back to the property name.
            var propertyName = string.IsNullOrEmpty(dataMemberAttribute?.Name) ? propertyInfo.Name
                : dataMemberAttribute.Name;
            return propertyName;
        }
    }
}
