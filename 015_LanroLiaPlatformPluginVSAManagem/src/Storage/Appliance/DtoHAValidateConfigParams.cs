/*
 * Parameters for validating an HA configuration: the participating nodes, each with a type and a
 * volume id that is null unless set, plus a virtual disk serial id, a protocol and a flag to skip
 * storage validation.
 */
using System.Collections.Generic;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoHaValidateConfigParams
    {
        public List<DtoNodeInfo> Nodes { get; set; } = new List<DtoNodeInfo>();
        public string VirtualDiskSerialId { get; set; }
        public DtoHaValidateProtocol Protocol { get; set; }
        public bool DisableStorageValidation { get; set; }
    }

    public class DtoNodeInfo
    {
        public string NodeId { get; set; } = string.Empty;
        public DtoStorageNodeType Type { get; set; }

        public string VolumeId { get; set; }
    }
}
