/*
 * Builds an INvmfHaCommunicationChannelsProvider from a collection of IHaCommunicationConfig node
 * parameters, which is then queried per source and target node.
 */
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.SPDK
{
    interface INvmfHaCommunicationChannelsProviderFactory
    {
        INvmfHaCommunicationChannelsProvider Create(IEnumerable<IHaCommunicationConfig> nodesParams);
    }
}
