/*
 * Describes one network adapter as a data contract: its identity, host, link state, speed,
 * addresses, IPv4 setup, allowed actions and assigned role.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;


namespace LanroLia.Common.DTO.Appliance.Network
{
    /// <summary>
    /// The explicit numbers are the values stored or sent for each role, so existing members should
    /// keep them.
    /// </summary>
    public enum DtoNetworkAdapterRoleType
    {
        Unassigned = 0,
        ISCSI = 1,
        Management = 2,
        Replica = 3
    }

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

        [DataMember]
        public NetworkAdapterStatusDto Status { get; set; }

        [DataMember]
        public DtoCableStateStatus CableState { get; set; }

        [DataMember]
        public bool Autoconnect { get; set; }

        /// <summary>
        /// Mtu and Speed are nullable, so an adapter can report no value at all instead of zero.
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

        /// <summary>
        /// Lists only the actions the adapter currently allows, using the Enable and Disable values
        /// of DtoNetworkAdapterActionType.
        /// </summary>
        [DataMember]
        public IEnumerable<DtoNetworkAdapterActionType> AvailableActions { get; set; }

        [DataMember]
        public DtoNetworkAdapterRoleType Role { get; set; }
    }
}
