/*
 * Models a storage pool as an element-keyed ModelObject with identity, type and state, capacities
 * in bytes, member, hot spare and failed disk lists, group layout and content flags.
 * GetAvailableActions derives AvailableActions on each read from State, Type and FailedDisks, so
 * serialized pools carry the maintenance actions valid for their current state. Failed disks
 * appear twice: by name in failedDisks and as PersistStorageDiskModel records in
 * failedRemovedDisks. Json.NET creates pools through the private id constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using LanroLia.Utils.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [ElementKey]
    [DataContract]
    public class StoragePool : ModelObject
    {
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "pool_name")]
        public string PoolName { get; set; }
        
        [DataMember(Name = "friendlyName")]
        public string FriendlyName { get; set; }

        [DataMember(Name = "node")]
        public string Node { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "type")]
        public StorageType Type { get; set; }

        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "state")]
        public StorageState State { get; set; }

        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "resiliencyType")]
        public PoolType ResiliencyType { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "usableCapacityBytes")]
        public long UsableCapacity { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "rawCapacityBytes")]
        public long RawCapacity { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "free_space_bytes")]
        public long FreeSpace { get; set; }
        
        /// <summary>
        /// Disk lists hold names as strings and stay null when their key is absent from the input.
        /// GetAvailableActions tolerates a null FailedDisks by testing it with IsNullOrEmpty.
        /// </summary>
        [DataMember(Name = "disks")]
        public List<string> Disks { get; set; }
        
        [DataMember(Name = "hot_spare_disks")]
        public List<string> HotSpareDisks { get; set; }
        
        [DataMember(Name = "failedDisks")]
        public List<string> FailedDisks { get; set; }
        
        [DataMember(Name = "failedRemovedDisks")]
        public List<PersistStorageDiskModel> FailedDisksInfo { get; set; }

        [DataMember(Name = "number_of_groups")]
        public int NumberOfGroups { get; set; }
        
        [DataMember(Name = "pool_type")]
        public PoolType PoolType { get; set; }
        
        [DataMember(Name = "notes")]
        public string Notes { get; set; }

        [DataMember(Name = "set_limit_for_pool_capacity")]
        public bool SetLimitForPoolCapacity { get; set; }


        [DataMember(Name = "resyncStatus")]
        public ResyncStatus ResyncStatus { get; set; }

        [DataMember(Name = "has_virtual_disks")]
        public bool HasVirtualDisks { get; set; }

        [DataMember(Name = "has_shares")]
        public bool HasShares { get; set; }

        [DataMember(Name = "hasVolumes")]
        public bool HasVolumes { get; set; }

        [DataMember(Name = "can_extend")]
        public bool CanExtend { get; set; }

        [DataMember(Name = "extented_size_bytes")]
        public long ExtentedSizeBytes { get; set; }

        /// <summary>
        /// The key is the literal string version_1.2, the same key StorageVolume.IsOldVersion uses.
        /// </summary>
        [DataMember(Name="version_1.2")]
        public bool IsOldVersion { get; set; }

        /// <summary>
        /// Computed, not stored: every read builds a new AvailablePoolActions.
        /// </summary>
        [DataMember(Name = "availableActions")]
        public AvailablePoolActions AvailableActions => GetAvailableActions();

        [JsonConstructor]
        private StoragePool([JsonProperty("id")]string id) : base(id)
        {
        }

        /// <summary>
        /// Rebuild is offered when the pool is not Broken and has failed disks, and
        /// CheckUsableCapacity when it is not Broken and its type is MD or ZFS. Example: an MD pool
        /// that is not Broken and has an empty FailedDisks list gets CheckUsableCapacity enabled
        /// and Rebuild disabled. A Broken pool gets both disabled whatever its type.
        /// </summary>
        private AvailablePoolActions GetAvailableActions()
        {
            return new AvailablePoolActions
            {
                Maintenance = new List<Common.AvailableAction>
                {
                    AvailablePoolActions.GetAvailableAction(PoolState.Rebuild, State != StorageState.Broken && !FailedDisks.IsNullOrEmpty()),
                    AvailablePoolActions.GetAvailableAction(PoolState.CheckUsableCapacity, State != StorageState.Broken && (Type == StorageType.MD || Type == StorageType.ZFS))
                }
            };
        }
    }
}
