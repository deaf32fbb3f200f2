/*
 * Filter that accepts or rejects an adapter for a given target node.
 */
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    interface IHaCommunicationChannelsFilter
    {
        bool Validate(DtoNetworkAdapter networkAdapter, string targetNodeId);
    }
}
