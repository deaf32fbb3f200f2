/*
 * Bundles a whole storage setup (file shares, pools, volumes, users, network and nodes) under one
 * integer Version, with small companion records for disks, shares, a success-and-message response
 * and network settings. The collections and nested objects in DtoStorageConfiguration and
 * DtoNetworkConfiguration start as empty, non-null instances, so a new object can be filled or
 * enumerated without null checks, though the public setters still let a caller or deserializer
 * assign null.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoStorageConfiguration : DtoBase
    {
        public int Version { get; set; }

        public List<DtoFileShareConfiguration> FileShares { get; set; } = new List<DtoFileShareConfiguration>();

        public List<DtoPoolConfiguration> Pools { get; set; } = new List<DtoPoolConfiguration>();

        public List<DtoVolumeConfiguration> Volumes { get; set; } = new List<DtoVolumeConfiguration>();

        public List<DtoUserConfiguration> Users { get; set; } = new List<DtoUserConfiguration>();

        public DtoNetworkConfiguration Network { get; set; } = new DtoNetworkConfiguration();

        public List<DtoNodeConfiguration> Appliances { get; set; } = new List<DtoNodeConfiguration>();
    }

    /// <summary>
    /// DtoDiskConfiguration has no defaults, so its strings stay null and its numbers zero until
    /// set.
    /// </summary>
    public class DtoDiskConfiguration
    {
        public string Name { get; set; }

        public string Serial { get; set; }

        public MediaType MediaType { get; set; }

        public string PartitionUuid { get; set; }

        public long SizeBytes { get; set; }

        public string SlotNumber { get; set; }

        public string BusProtocol { get; set; }
    }

    public class DtoFileShareConfiguration
    {
        /// <summary>
        /// Text members of the share, response and network records default to string.Empty rather
        /// than null.
        /// </summary>
        public string ShareUid { get; set; } = string.Empty;

        public DtoFileShareTypeConfiguration Type { get; set; }

        public DtoFileShareStateConfiguration State { get; set; }

        public string Name { get; set; } = string.Empty;
    }

    public class DtoApplainceConfigurationResponse : DtoBase
    {
        public bool OperationSuccess { get; set; }

        public string Message { get; set; } = string.Empty;
    }

    public class DtoNetworkConfiguration
    {
        public string Hostname { get; set; } = string.Empty;

        public List<DtoAdapterConfiguration> Adapters { get; set; } = new List<DtoAdapterConfiguration>();
    }
}
