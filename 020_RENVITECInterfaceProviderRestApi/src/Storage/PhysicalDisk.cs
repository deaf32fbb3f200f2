/*
 * Models one physical disk as an element-keyed ModelObject whose properties serialize under their
 * DataMember keys, from name and media_type through pool, mount and RAID flags. Besides the stored
 * fields it exposes AvailableActions, a read-only value computed from State and PoolName each time
 * it is read. As a result, whatever serializes the disk emits the maintenance actions that match
 * its current state. Instances are built through the private id constructor that Json.NET picks
 * via JsonConstructor, and the remaining keys then fill the setters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [ElementKey]
    [DataContract]
    public class PhysicalDisk: ModelObject
    {
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "name", Order = 0)]
        public string DiskName { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "media_type", Order = 1)]
        public MediaType MediaType { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "size_bytes", Order = 2)]
        public long SizeBytes { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "state", Order = 3)]
        public PhysicalDiskState State { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "controllerName", Order = 4)]
        public string ControllerName { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "bus_protocol", Order = 4)]
        public string BusProtocol { get; set; }
        
        /// <summary>
        /// Model and Serial are the only members here whose VisibleMember sets IsVisible = true.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "model", Order = 5)]
        public string Model { get; set; }
        
        [VisibleMember("IDS_UNKNOWN", IsVisible = true)]
        [DataMember(Name = "serial", Order = 6)]
        public string Serial { get; set; }
        
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "slot_number", Order = 7)]
        public string SlotNumber { get; set; }
        
        /// <summary>
        /// GetAvailableActions tests PoolName for pool assignment, so any non-empty value here
        /// disables the check state action.
        /// </summary>
        [VisibleMember("IDS_UNKNOWN")]
        [DataMember(Name = "poolName", Order = 8)]
        public string PoolName { get; set; }
        
        [DataMember(Name = "file_system_type")]
        public string FileSystemType { get; set; }
        
        [DataMember(Name = "mount_point")]
        public string MountPoint { get; set; }
        
        [DataMember(Name = "label")]
        public string Label { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "origin")]
        public string Origin { get; set; }

        [DataMember(Name = "used")]
        public bool Used { get; set; }

        [DataMember(Name = "hw_raid")]
        public bool HardwareRaid { get; set; }

        [DataMember(Name = "hotSpare")]
        public bool HotSpare { get; set; }

        /// <summary>
        /// There is no setter: GetAvailableActions rebuilds the value on every get, so it reflects
        /// State and PoolName at serialization time rather than a stored copy.
        /// </summary>
        [DataMember(Name = "availableActions")]
        public AvailableDiskActions AvailableActions => GetAvailableActions();

        /// <summary>
        /// Json.NET calls this private constructor with the JSON id key, which is handed to the
        /// ModelObject base; other code cannot create a disk with new.
        /// </summary>
        [JsonConstructor]
        private PhysicalDisk([JsonProperty("id")]string id): base(id)
        {
        }

        /// <summary>
        /// Check state is offered only for a disk that is Online or Missing and belongs to no pool. A
        /// null or empty PoolName both count as unassigned, so an Online disk with PoolName "" still
        /// gets the action enabled.
        /// </summary>
        private AvailableDiskActions GetAvailableActions()
        {
            // Builds a fresh action set with one Maintenance entry. Example: State Missing and
            // PoolName null gives CheckState enabled, while State Online with PoolName set to a
            // pool's name gives it disabled.
            return new AvailableDiskActions
            {
                Maintenance = new List<Common.AvailableAction>
                {
                    AvailableDiskActions.GetAvailableAction(DiskState.CheckState, (PhysicalDiskState.Online == this.State || this.State == PhysicalDiskState.Missing) && string.IsNullOrEmpty(PoolName))
                }
            };
        }
    }
}
