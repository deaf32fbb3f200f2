/*
 * Contract for validation transactions: create one from the initial adapter settings, look one up
 * by its string id, and end it by id.
 */
using LanroLia.Common.DTO.Appliance.Network;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    interface INetworkTransactionCoordinator
    {
        ValidationTransaction CreateTransaction(IEnumerable<DtoNetworkAdapter> initialAdaptersSettings);
        ValidationTransaction GetTransaction(string transactionId);
        void EndTransaction(string transactionId);
    }
}
