using System;

namespace LanroLia.Common.InterfaceProvider.Rest.Swagger
{
    /// <summary>
    /// Swagger ignored properties attribute implementation
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class SwaggerIgnorePropertyAttribute : Attribute
    {
    }
}
