/*
 * Describes one network adapter on a host as a data contract. It holds the adapter's identity,
 * link state, MTU and speed, MAC address, link modes, its IPv4 configuration in a nested
 * DtoNetworkAdapterIPv4Properties, the enable or disable actions offered for it, and its role.
 * Only members marked [DataMember] take part in data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Enums;

namespace LanroLia.NetworkManager.DTO
{
    [Serializable]
    [DataContract]
    public class DtoNetworkAdapter : DtoBase
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string HostId { get; set; }
        [DataMember]
        public string HostName { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Is Unknown when never set, because Unknown is the enum's zero value.
        /// </summary>
        [DataMember]
        public NetworkAdapterStatusDto Status { get; set; }
        [DataMember]
        public bool Autoconnect { get; set; }
        /// <summary>
        /// Nullable, so an unset MTU stays distinct from a value of zero; Speed works the same way.
        /// </summary>
        [DataMember]
        public int? Mtu { get; set; }
        [DataMember]
        public long? Speed { get; set; }
        [DataMember]
        public string MacAddress { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public string DuplexMode { get; set; }
        [DataMember]
        public string[] SupportedLinkModes { get; set; }
        [DataMember]
        public string[] AdvertisedLinkModes { get; set; }
        [DataMember]
        public DtoNetworkAdapterIPv4Properties IPv4Properties { get; set; }
        [DataMember]
        public IEnumerable<DtoNetworkAdapterActionType> AvailableActions { get; set; }
        [DataMember]
        public DtoNetworkAdapterRoleType Role { get; set; }
    }
}
