/*
 * Creates a concrete HaCommunicationChannelsProvider, rather than an interface, from the appliance
 * infos and the command context.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage
{
    internal interface IHaCommunicationChannelsProviderFactory
    {
        HaCommunicationChannelsProvider CreateCommunicationChannelsProvider(IEnumerable<DtoApplianceInfo> nodes, ICommandContext context);
    }
}
