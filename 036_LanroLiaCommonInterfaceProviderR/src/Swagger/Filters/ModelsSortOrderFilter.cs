using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace LanroLia.Common.InterfaceProvider.Rest.Swagger.Filters
{
    /// <summary>
    /// Deprecated models sort filter; it leaves the document unchanged.
    /// </summary>
    /// <seealso cref="Swashbuckle.Swagger.IDocumentFilter" />
    [System.Obsolete("This API was deprecated and will be removed in the future revisions.", true)]
    public class ModelsSortOrderFilter : IDocumentFilter
    {
        /// <summary>
        /// Applies the filter to the swagger document.
        /// </summary>
        /// <param name="swaggerDoc">The swagger document.</param>
        /// <param name="context">The context.</param>
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
        }
    }
}
