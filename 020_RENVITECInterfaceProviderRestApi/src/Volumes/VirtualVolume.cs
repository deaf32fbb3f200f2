/*
 * Models a virtual volume as an element-keyed ModelObject. It holds the volume's name,
 * availability and state, the pool and storage volume it lives on, its capacity, iSCSI LUN and
 * session flag, and its serial and node. It also carries the HA node type, the failover type, and
 * lists of appliances and sync interfaces. All its data moves through the DataMember keys, and
 * Json.NET creates it via the private id constructor.
 */
using System.Linq.Expressions;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using System.Runtime.Serialization;
using LanroLia.Utils.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes
{
    [ElementKey]
    [DataContract]
    public class VirtualVolume : ModelObject
    {
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "volume_name")]
        public string VolumeName { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "availability")]
        public AvailabilityType Availability { get; set; }

        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "state")]
        public StateType State { get; set; }
        
        /// <summary>
        /// The pool reference is read and written under pool_name even though the property is
        /// called PoolId.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "pool_name")]
        public string PoolId { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "storageVolumeName")]
        public string StorageVolumeName { get; set; }
        
        /// <summary>
        /// Capacity is in bytes, as the capacity_bytes key indicates.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "capacity_bytes")]
        public long Capacity { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "iscsi_lun")]
        public string IscsiLun { get; set; }

        [DataMember(Name = "hasSessions")]
        public bool HasSessions { get; set; }

        [DataMember(Name = "serial_id")]
        public string SerialId { get; set; }

        [DataMember(Name = "nodeId")]
        public string NodeId { get; set; }

        [DataMember(Name = "nodeName")]
        public string NodeName { get; set; }

        [DataMember(Name = "haNodeType")]
        public MiverelHaNodeTypeModel HaNodeType { get; set; }

        [DataMember(Name = "failoverType")]
        public FailoverStrategyType FailoverType { get; set; }

        [DataMember(Name = "appliances")]
        public List<VirtualDiskApplianceModel> Appliances { get; set; }

        /// <summary>
        /// Holds MiverelSyncInterface items, a type distinct from the SyncInterface class among the
        /// storage models.
        /// </summary>
        [DataMember(Name = "interfaces")]
        public List<MiverelSyncInterface> Interfaces { get; set; }

        [JsonConstructor]
        private VirtualVolume([JsonProperty("id")]string id) : base(id)
        {
        }
    }
}
