/*
 * Describes one storage node: its id, priority, volume and target names, node type, whether SSH is
 * enabled, and its network adapters.
 */
using System;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoStorageNodeInfo
    {
        public string NodeId { get; set; }
        public int Priority { get; set; }
        public string VolumeId { get; set; }
        public string TargetName { get; set; }
        public DtoStorageNodeType Type { get; set; }
        public bool EnableSSH { get; set; }
        public LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapter[] NetworkAdapters { get; set; }
    }
}
