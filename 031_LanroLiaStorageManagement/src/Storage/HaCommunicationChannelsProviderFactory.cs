/*
 * Builds HaCommunicationChannelsProvider instances for a given node set and command context. Each
 * wraps a channels filter produced by a HaCommunicationChannelsFilterFactory that shares this
 * factory's storage manager.
 */
using System.Collections.Generic;
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA;

namespace LanroLia.Storage.Management.Storage
{
    internal class HaCommunicationChannelsProviderFactory : IHaCommunicationChannelsProviderFactory
    {
        private IStorageManager _storageManager;

        public HaCommunicationChannelsProviderFactory(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public HaCommunicationChannelsProvider CreateCommunicationChannelsProvider(IEnumerable<DtoApplianceInfo> nodes, ICommandContext context)
        {
            // A new filter factory is created on each call, so no filter state carries over
            // between providers.
            return new HaCommunicationChannelsProvider(new HaCommunicationChannelsFilterFactory(_storageManager).CreateCommunicationChannelsFilter(nodes, context));
        }
    }
}
