using System.Collections.Generic;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Outcome of validating the nodes of an HA configuration: the node state with its message,
    /// the network check between the nodes and the volumes found compatible.
    /// </summary>
    public class DtoValidateNodesResult : DtoBase
    {
        public DtoValidateNodesResult()
        {
        }

        public DtoValidateNodesResult(DtoValidateNodeState state, string message)
        {
            State = state;
            Message = message;
        }

        public DtoValidateNodeState State { get; set; }

        public string Message { get; set; } = string.Empty;

        public DtoNetworkValidationResult NetworkValidationResult { get; set; }

        public List<DtoCompatibleVolumes> AvailableVolumes { get; set; }

        /// <summary>
        /// The result of a network check between the nodes; the node state itself stays Valid.
        /// </summary>
        public static DtoValidateNodesResult GetDto(DtoNetworkValidationResult networkValidationResult)
        {
            return new DtoValidateNodesResult(DtoValidateNodeState.Valid, networkValidationResult?.Message ?? string.Empty)
            {
                NetworkValidationResult = networkValidationResult
            };
        }
    }
}
