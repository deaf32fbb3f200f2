/*
 * Declares the contracts for HA network validation. A delegate resolves an IStorageAppliance from
 * an appliance id string. The general validator works on a whole DtoHaNetworksConfig with a
 * command context: it prepares local networks, validates, checks the local node, rolls back from a
 * set of transactions and checks the connection between two appliances. The per-node validator is
 * identified by NodeId and offers prepare, validate and rollback for a single node.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    delegate IStorageAppliance GetStorageAppliance(string applianceId);

    interface IGeneralHaNetworkValidator
    {
        IEnumerable<DtoNetworkValidationResult> Validate(DtoHaNetworksConfig networksConfig, ICommandContext context);
        DtoNetworkValidationPreparingResult PrepareLocalNetworks(DtoHaNetworksConfig networksConfig,
            ICommandContext context);

        /// <summary>
        ///     Returns error if at least one node has error
        /// </summary>
        IEnumerable<DtoNetworkValidationResult> ValidateLocalNode(DtoHaNetworksConfig networksConfig, ICommandContext context);
        void RollbackLocalNetworks(IEnumerable<DtoTransaction> transactions, ICommandContext conrext);

        IEnumerable<DtoNetworkValidationResult> CheckConnectionBetweenNodes(
            DtoApplianceInfo sourceInfo,
            DtoApplianceInfo targetInfo);
    }

    /// <summary>
    /// Unlike the general contract, its Validate takes no command context, and its rollback
    /// receives every transaction rather than only local ones.
    /// </summary>
    interface IHaNetworkValidator
    {
        string NodeId { get; }

        DtoNetworkValidationPreparingResult PrepareNetworks(DtoHaNetworksConfig networksConfig,
            ICommandContext context);

        IEnumerable<DtoNetworkValidationResult> Validate(DtoHaNetworksConfig networksConfig);

        void RollbackNetworks(IEnumerable<DtoTransaction> allTransactions, ICommandContext context);
    }
}
