/*
 * Exposes a storage node over REST. The DTO constructor builds it by copying connection, capacity,
 * licence and status values from a DtoStorageNode. Json.NET goes through the private constructor,
 * and the DTO constructor chains to that same constructor, so on both paths the id reaches the
 * base type the same way. The DTO constructor never sets NetworkAdapters or Hardware, so they stay
 * null after it runs. Because the class is a DataContract, only DataMember properties reach JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;


namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
    [ElementKey]
    [DataContract]
    public class StorageNode : ModelObject
    {
        [DataMember(Name = "networkAdapters")]
        public IEnumerable<NetworkAdapter> NetworkAdapters { get; set; }

        [DataMember(Name = "hardware")]
        public HardwareInfo Hardware { get; set; }

        [DataMember(Name = "ip")]
        public string Ip { get; set; }

        [DataMember(Name = "port")]
        public int Port { get; set; }

        [DataMember(Name = "login")]
        public string Login { get; set; }

        [DataMember(Name = "local")]
        public bool IsLocal { get; set; }

        [DataMember(Name = "node_name")]
        public string NodeName { get; set; }

        [DataMember(Name = "interfaces")]
        public IEnumerable<SyncInterface> SyncInterfaces { get; set; }

        /// <summary>
        /// Order 11 here and Order 10 on "type" place "type" and then "available_space" after all
        /// the members that have no Order.
        /// </summary>
        [DataMember(Name = "available_space", Order = 11)]
        public decimal FreeSpace { get; set; }
        [DataMember(Name = "available_space_for_disk_creation")]
        public decimal AvailableSizeForDiskCreation { get; set; }

        [DataMember(Name = "available_cache_size_mb")]
        public decimal AvailableCacheSizeMb { get; set; }

        [DataMember(Name = "type", Order = 10)]
        public StorageNodeType NodeType { get; set; }

        [DataMember(Name = "availability_status")]
        public StatusInfo AvailabilityStatus { get; set; }

        [DataMember(Name = "licence_installed")]
        public bool LicenceInstalled { get; set; }

        /// <summary>
        /// Leaves every property declared here at its default value.
        /// </summary>
        public StorageNode()
        {
        }

        /// <summary>
        /// The JsonConstructor attribute makes Json.NET call this private constructor. It binds the
        /// JSON "id" property to the parameter and passes it to the base constructor.
        /// </summary>
        [JsonConstructor]
        private StorageNode([JsonProperty("id")]string id) : base(id)
        {
        }

        /// <summary>
        /// Chains with dtoNode.Uid so the id is set before any field is copied. A null dtoNode
        /// throws NullReferenceException at this point.
        /// </summary>
        public StorageNode(DtoStorageNode dtoNode) : this(dtoNode.Uid)
        {
            Ip = dtoNode.Ip;
            Port = dtoNode.Port;
            Login = dtoNode.Login;
            NodeName = dtoNode.NodeName;
            // Select runs lazily: SyncInterface objects are built each time the sequence is
            // enumerated. A null source throws ArgumentNullException right here. The cast keeps
            // the numeric value of p.Type.
            SyncInterfaces = dtoNode.SyncInterfaces.Select(p => new SyncInterface((SyncInterfaceType)p.Type, p.Ip));
            FreeSpace = dtoNode.FreeSpace;
            AvailableSizeForDiskCreation = dtoNode.AvailableSizeForDiskCreation;
            // Math.Round on a decimal rounds to even by default, so 12.25 becomes 12.2 and 12.35
            // becomes 12.4.
            AvailableCacheSizeMb = Math.Round(dtoNode.AvailableCacheSizeMb, 1);
            // The cast keeps the numeric value, so a DTO value that has no StorageNodeType name is
            // stored as an unnamed number.
            NodeType = (StorageNodeType)dtoNode.NodeType;
            AvailabilityStatus = new StatusInfo(dtoNode.AvailabilityStatusInfo);
            // The source property is spelled LicenseInstalled, while the JSON name here is
            // "licence_installed".
            LicenceInstalled = dtoNode.LicenseInstalled;
            IsLocal = dtoNode.IsLocal;
        }
    }
}
