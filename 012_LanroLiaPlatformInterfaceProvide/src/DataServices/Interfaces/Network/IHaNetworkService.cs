using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network
{
    public interface IHaNetworkService
    {
        /// <summary>
        /// Validates the whole HA network config, while the methods below work only on the local
        /// node.
        /// </summary>
        AsyncOperationResult ValidateHaNetworkConfig(HaNetworksConfig networksConfig);

        /// <summary>
        /// work only for local node
        /// </summary>
        NetworkValidationPreparingResult PrepareHaLocalNodeNetwork(HaNetworksConfig networksConfig);

        /// <summary>
        /// work only for local node
        /// </summary>
        IEnumerable<NetworkValidationResult> ValidateHaLocalNetwork(HaNetworksValidationConfig networksConfig);

        /// <summary>
        /// work only for local node
        /// </summary>
        void RollbackHaLocalNetwork(IEnumerable<Transaction> transactions);
    }
}
