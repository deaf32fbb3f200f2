/*
 * Reports the outcome of a licence activation as a success flag, a message and a nested
 * DtoDetailedResult.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost
{
    public class DtoActivateLicenceOperationResult : DtoBase
    {
        public bool Success { get; set; }

        public DtoDetailedResult DetailedResult { get; set; }

        public string Message { get; set; }
    }
}
