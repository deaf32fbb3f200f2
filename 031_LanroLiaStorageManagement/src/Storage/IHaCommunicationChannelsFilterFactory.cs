/*
 * Builds an IHaCommunicationChannelsFilter for a set of appliance infos within a command context.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage
{
    internal interface IHaCommunicationChannelsFilterFactory
    {
        IHaCommunicationChannelsFilter CreateCommunicationChannelsFilter(IEnumerable<DtoApplianceInfo> nodes, ICommandContext context);
    }
}
