/*
 * Describes storage nodes in three shapes: the view returned to callers, the input for registering
 * a node, and the stored record. It also describes their synchronization interfaces and
 * availability. DtoSyncInterface and DtoAvailabilityStatusInfo are set only through their
 * constructors and cannot change afterwards. The other classes have settable members.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// A storage node as callers see it: address, name, licence and availability.
    /// </summary>
    public class DtoStorageNode
    {
        public string Uid { get; set; }
        public string Ip { get; set; }
        public string NodeName { get; set; }
        /// <summary>
        /// License, AvailabilityStatusInfo, NetworkAdapters and Hardware start null, so check them
        /// before use. SyncInterfaces starts as an empty list.
        /// </summary>
        public DtoStorageNodeLicense License { get; set; }
        public DtoAvailabilityStatusInfo AvailabilityStatusInfo { get; set; }
        public List<DtoSyncInterface> SyncInterfaces { get; set; } = new List<DtoSyncInterface>();
        public bool IsLocal { get; set; }
        public LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapter[] NetworkAdapters { get; set; }
        public DtoHardwareInfo Hardware { get; set; }
    }

    /// <summary>
    /// What a storage node is registered with; an empty Id gets a new one.
    /// </summary>
    public class DtoCreationStorageNode
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Ip { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public DtoStorageNodeType Type { get; set; }
        /// <summary>
        /// Starts as an empty List behind an IEnumerable. The items in it are DtoSyncInterface
        /// values, which cannot change once they are built.
        /// </summary>
        public IEnumerable<DtoSyncInterface> SyncInterfaces { get; set; } = new List<DtoSyncInterface>();
    }

    /// <summary>
    /// Stored form of a storage node.
    /// </summary>
    public class DtoCommonStorageNode
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Ip { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public DtoStorageNodeType Type { get; set; }
        /// <summary>
        /// The stored form uses DtoCommonSyncInterface, which has settable members and an int type,
        /// instead of the read-only DtoSyncInterface.
        /// </summary>
        public List<DtoCommonSyncInterface> SyncInterfaces { get; set; } = new List<DtoCommonSyncInterface>();
    }

    public class DtoCommonSyncInterface
    {
        public int InterfaceType { get; set; }
        public string Ip { get; set; }
    }

    /// <summary>
    /// A synchronization or heartbeat address of a node.
    /// </summary>
    public class DtoSyncInterface
    {
        /// <summary>
        /// Get-only properties, fixed once the constructor has run.
        /// </summary>
        public DtoSyncInterfaceType Type { get; }
        public string Ip { get; }

        public DtoSyncInterface(DtoSyncInterfaceType type, string ip)
        {
            Type = type;
            Ip = ip;
        }
    }

    public class DtoAvailabilityStatusInfo
    {
        /// <summary>
        /// Readonly fields assigned only in the constructor, so changing the status or message
        /// means creating a new instance.
        /// </summary>
        public readonly DtoAvailabilityStatus AvailabilityStatus;
        public readonly string Message;

        public DtoAvailabilityStatusInfo(DtoAvailabilityStatus status, string message)
        {
            AvailabilityStatus = status;
            Message = message;
        }
    }
}
