/*
 * Declares asynchronous lookup of the extended HA channel configurations between a source node's
 * communication config and a target node given by id.
 */
using LanroLia.Storage.Management.NetworkManagement.HA;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface INvmfHaCommunicationChannelsProvider
    {
        Task<List<ExtendedHaChannelConfig>> GetHaChannelsAsync(IHaCommunicationConfig sourceNode, string targetNodeId);
    }
}
