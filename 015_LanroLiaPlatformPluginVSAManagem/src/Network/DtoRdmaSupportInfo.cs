/*
 * Reports whether a named network adapter on a given node supports RDMA.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network
{
    public class DtoRdmaSupportInfo : DtoBase
    {
        public string AdapterName { get; set; }
        public string NodeId { get; set; }
        public bool SupportRdma { get; set; }
    }
}
