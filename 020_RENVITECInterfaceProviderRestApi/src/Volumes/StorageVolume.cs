/*
 * Models a storage volume as an element-keyed ModelObject holding its node, name, state, owning
 * pool, capacity and free space in bytes, type, user, content flags and mount point. Json.NET
 * builds it through the private id constructor and fills the rest from the DataMember keys.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes
{
    [ElementKey]
    [DataContract]
    public class StorageVolume : ModelObject
    {
        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "volumeName")]
        public string VolumeName { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "state")]
        public VolumeState State { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "pool")]
        public string Pool { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "usableCapacityBytes")]
        public long UsableCapacityBytes { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "freeSpaceBytes")]
        public long FreeSpaceBytes { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "type")]
        public VolumeType Type { get; set; }

        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "user")]
        public string User { get; set; }

        [DataMember(Name = "hasVirtualDisks")]
        public bool HasVirtualDisks { get; set; }

        [DataMember(Name = "hasShares")]
        public bool HasShares { get; set; }

        [DataMember(Name = "mountpoint")]
        public string MountPoint { get; set; }

        /// <summary>
        /// Uses the same version_1.2 key as StoragePool.IsOldVersion.
        /// </summary>
        [DataMember(Name="version_1.2")]
        public bool IsOldVersion { get; set; }

        /// <summary>
        /// Node has no DataMember, and the class opts in through DataContract, so neither
        /// DataContractSerializer nor Json.NET reads or writes it; it holds in-memory values only.
        /// </summary>
        public string Node { get; set; }


        [JsonConstructor]
        private StorageVolume([JsonProperty("id")]string id) : base(id)
        {
        }
    }
}
