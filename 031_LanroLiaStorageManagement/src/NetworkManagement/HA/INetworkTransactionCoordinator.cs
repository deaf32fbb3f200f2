/*
 * Internal coordinator that creates, looks up and ends validation transactions by id.
 */
using LanroLia.Common.DTO.Appliance.Network;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    interface INetworkTransactionCoordinator
    {
        /// <summary>
        /// A new transaction starts from the initial adapter settings that are passed in.
        /// </summary>
        ValidationTransaction CreateTransaction(IEnumerable<DtoNetworkAdapter> initialAdaptersSettings);
        ValidationTransaction GetTransaction(string transactionId);
        void EndTransaction(string transactionId);
    }
}
