/*
 * Contract for building an HaNetworkValidator from a connection validator mode and a command
 * context.
 */
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    interface IGeneralHaNetworkValidatorFactory
    {
        HaNetworkValidator Create(ConnectionValidatorType connectionValidatorType,
            ICommandContext context);
    }
}
