using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using Microsoft.AspNetCore.Http;

namespace LanroLia.Common.InterfaceProvider.Rest.Swagger
{
    /// <summary>
    /// This class is a deprecated swagger filter. It leaves the operation unchanged.
    /// </summary>
    /// <seealso cref="Swashbuckle.Swagger.IOperationFilter" />
    [System.Obsolete("This API was deprecated and will be removed in the future revisions.", true)]
    class AddFileUploadParams : IOperationFilter
    {
        /// <summary>
        /// Applies the filter to the specified operation using the given context.
        /// </summary>
        /// <param name="operation">The operation to apply the filter to.</param>
        /// <param name="context">The current operation filter context.</param>
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
        }
    }
}
