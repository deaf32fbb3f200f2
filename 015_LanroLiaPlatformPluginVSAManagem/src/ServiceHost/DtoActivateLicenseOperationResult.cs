/*
 * Outcome of a license activation: a success flag plus a detailed result and a message, either of
 * which may be null.
 */
using LanroLia.DTO;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost
{
    public class DtoActivateLicenseOperationResult : DtoBase
    {
        public bool Success { get; set; }

        [CanBeNull]
        public DtoDetailedResult DetailedResult { get; set; }

        [CanBeNull]
        public string Message { get; set; }
    }
}
