/*
 * Parameters for creating an event: severity, source, entity type, entity name and description,
 * with the text fields defaulting to empty strings.
 */
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost
{
    public class DtoEventCreateParams : DtoBase
    {
        public DtoSeverityType Severity { get; set; }
        public DtoSourceType Source { get; set; }
        public DtoEntityType Entity { get; set; }
        public string EntityName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }
}
