/*
 * Internal factory for HaNetworkValidator.
 */
using LanroLia.Common.Command;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    interface IGeneralHaNetworkValidatorFactory
    {
        /// <summary>
        /// This overload takes separate check flags for local and remote connections.
        /// </summary>
        HaNetworkValidator Create(
            DtoConnectionValidatorType connectionValidatorType,
            DtoConnectionValidatorType remoteConnectionValidatorType,
            ICommandContext context);

        /// <summary>
        /// This overload takes one set of check flags and no separate remote type.
        /// </summary>
        HaNetworkValidator Create(
            DtoConnectionValidatorType connectionValidatorType, ICommandContext context);
    }
}
