/*
 * Validates the network configuration of a group of HA storage nodes and checks connectivity
 * between pairs of nodes. A full validation runs in stages: a same-IP check over the submitted
 * config, then an active stage where each per-node IHaNetworkValidator prepares its networks,
 * validates them and rolls them back. Connection checks build a two-node config from the adapters
 * that each appliance reports, keeping only adapters with the wanted role. All public results go
 * through FilterResults, so callers get either only the non-Valid results or a single Valid
 * result.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    /// <summary>
    /// Coordinates the injected per-node validators; it does not test a network itself and depends
    /// on there being one validator per node, matched by NodeId.
    /// </summary>
    internal class HaNetworkValidator : IGeneralHaNetworkValidator
    {
        /// <summary>
        /// Selects replication adapters; CheckConnectionBetweenNodes uses this when neither node is
        /// a witness.
        /// </summary>
        private readonly Func<DtoNetworkAdapter, bool> GetReplica = (p => p.Role == DtoNetworkAdapterRoleType.Replica);

        /// <summary>
        /// Selects management adapters; this is the first role tried for witness nodes.
        /// </summary>
        private readonly Func<DtoNetworkAdapter, bool> GetMgmgnt = (p => p.Role == DtoNetworkAdapterRoleType.Management);

        /// <summary>
        /// Selects adapters with the ISCSI role; this is the fallback role tried for witness nodes
        /// after management.
        /// </summary>
        private readonly Func<DtoNetworkAdapter, bool> GetData = (p => p.Role == DtoNetworkAdapterRoleType.ISCSI);

        /// <summary>
        /// Each entry is tied to one node through its NodeId. The same sequence is walked for
        /// preparing, validating and rolling back, and it is searched by GetLocalValidator.
        /// </summary>
        private readonly IEnumerable<IHaNetworkValidator> _networkValidators;

        /// <summary>
        /// Resolves a node id to an appliance, used only to put host names into the same-IP error
        /// message.
        /// </summary>
        private readonly GetStorageAppliance _getStorageApplianceCommand;

        private readonly IVSAManagement _vsaManagement;

        private IStorageManager _storageManager;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// All collaborators come from the caller, and the constructor only stores them. The
        /// networkValidators sequence is enumerated again on every call, so it should be a stable
        /// collection.
        /// </summary>
        public HaNetworkValidator(IEnumerable<IHaNetworkValidator> networkValidators, IStorageManager storageManager,
            GetStorageAppliance getStorageApplianceCommand, IVSAManagement vsaManagement)
        {
            _networkValidators = networkValidators;
            _storageManager = storageManager;
            _getStorageApplianceCommand = getStorageApplianceCommand;
            _vsaManagement = vsaManagement;
        }

        public IEnumerable<DtoNetworkValidationResult> Validate(DtoHaNetworksConfig networksConfig,
            ICommandContext context)
        {
            _logger.Info("Validate HA network config.");
            _logger.Debug(() => $"NetworkConfig: {JsonSerializationHelper.ToJsonNew(networksConfig)}");

            List<DtoNetworkValidationResult> validationResults = new List<DtoNetworkValidationResult>();

            // This check only reads the submitted config, so it runs before any node network is
            // changed by preparing.
            List<DtoNetworkValidationResult> lazyValidationResults = DoLazyValidation(networksConfig);
            // Only the AdaptersHaveSameIp state stops the run before active validation. Other non-Valid lazy
            // results still allow preparing and active checks, and they are merged into the final
            // result.
            if (ContainsStoppingError(lazyValidationResults))
            {
                return lazyValidationResults;
            }

            // Preparing, validating and rollback all happen inside this call, so every node is
            // back in its initial state when it returns.
            List<DtoNetworkValidationResult> activeValidationResults = DoActiveValidation(networksConfig, context);

            // Lazy results come first. FilterResults keeps this order, so a same-IP warning would
            // appear ahead of active findings.
            validationResults.AddRange(lazyValidationResults);
            validationResults.AddRange(activeValidationResults);

            return FilterResults(validationResults);
        }

        /// <summary>
        /// Only the validator for this appliance is used, and no preparing or rollback is done
        /// here; callers needing those use PrepareLocalNetworks and RollbackLocalNetworks.
        /// </summary>
        public IEnumerable<DtoNetworkValidationResult> ValidateLocalNode(DtoHaNetworksConfig networksConfig,
            ICommandContext context)
        {
            _logger.Info("Validate local HA network config.");
            _logger.Debug(() => $"NetworkConfig: {JsonSerializationHelper.ToJsonNew(networksConfig)}");

            // ToList fixes the results so the log line and FilterResults read the same list rather
            // than enumerating the validator twice.
            var validate = GetLocalValidator().Validate(networksConfig).ToList();
            _logger.Info($"Validation of the local HA network config is completed. Validation result: {JsonSerializationHelper.ToJsonNew(validate)}");
            return FilterResults(validate);
        }

        /// <summary>
        /// Returns the raw preparing result without filtering, so the caller keeps the transaction
        /// it needs for RollbackLocalNetworks.
        /// </summary>
        public DtoNetworkValidationPreparingResult PrepareLocalNetworks(DtoHaNetworksConfig networksConfig,
            ICommandContext context)
        {
            return GetLocalValidator().PrepareNetworks(networksConfig, context);
        }

        public void RollbackLocalNetworks(IEnumerable<DtoTransaction> transactions, ICommandContext conrext)
        {
            _logger.Info("Rollback local networks to the initial state.");
            GetLocalValidator().RollbackNetworks(transactions, conrext);
            _logger.Info("Rollback local networks to the initial state is complete.");
        }

        /// <summary>
        /// Reads each appliance's current adapters instead of a submitted config, then runs the
        /// validators without any preparing or rollback step.
        /// </summary>
        public IEnumerable<DtoNetworkValidationResult> CheckConnectionBetweenNodes(DtoApplianceInfo sourceInfo, DtoApplianceInfo targetInfo)
        {
            _logger.Info($"Validate connection between nodes. [SourceNode(id/hostname/ip): {sourceInfo.Appliance.Id}/{sourceInfo.Appliance.HostName}/{sourceInfo.Appliance.Ip}, TargetNode(id/hostname/ip): {targetInfo.Appliance.Id}/{targetInfo.Appliance.HostName}/{targetInfo.Appliance.Ip}]");

            // If either node is a witness, the check uses management and data networks instead
            // of replication networks.
            if (sourceInfo.Type == Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType.MiveRelWitness 
                || targetInfo.Type == Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType.MiveRelWitness)
            {
                return ValidateWitnessNode(sourceInfo, targetInfo);
            }
            
            // Both nodes are reduced to replication adapters only. A node reporting none is still
            // included, with an empty network list.
            DtoHaNetworksConfig haNetworksValidationConfig = CreateHaNetworksValidationConfig(sourceInfo, targetInfo, GetReplica);

            List<DtoNetworkValidationResult> validationResults = StartValidators(haNetworksValidationConfig);

            return FilterResults(validationResults);
        }

        /// <summary>
        /// Management is tried first, and the first role whose filtered results are all Valid wins.
        /// For example, if management reports a failure and data is all Valid, a single Valid
        /// result is returned. If both roles fail, the unfiltered results of both runs are
        /// returned, Valid entries included.
        /// </summary>
        private List<DtoNetworkValidationResult> ValidateWitnessNode(DtoApplianceInfo sourceInfo, DtoApplianceInfo targetInfo)
        {
            List<DtoNetworkValidationResult> validationResults = new();
            // The order of this list is the order of preference between the two roles.
            List<Func<DtoNetworkAdapter, bool>> managementAndDataTypes = new();
            
            managementAndDataTypes.Add(GetMgmgnt);
            managementAndDataTypes.Add(GetData);

            foreach (var adapterType in managementAndDataTypes)
            {
                DtoHaNetworksConfig haNetworksValidationConfig = CreateHaNetworksValidationConfig(sourceInfo, targetInfo, adapterType);
                var results = StartValidators(haNetworksValidationConfig);
                var filterResult = FilterResults(results);

                if (filterResult.All(x => x.Result == DtoNetworkValidationState.Valid))
                {
                    return filterResult;
                }
                // The unfiltered results are added here, so the combined list can still hold Valid
                // entries from each role.
                validationResults.AddRange(results);
            }

            return validationResults;
        }

        /// <summary>
        /// The node order in Nodes follows the argument order: source first, then target.
        /// </summary>
        private DtoHaNetworksConfig CreateHaNetworksValidationConfig(DtoApplianceInfo sourceInfo,
            DtoApplianceInfo targetInfo, Func<DtoNetworkAdapter, bool> networksFilter)
        {
            DtoHaNodeNetworkConfig initiatorNodeNetworkConfig =
                CreateNodeNetworkValidationConfig(sourceInfo.Appliance, networksFilter);
            DtoHaNodeNetworkConfig targetNodeNetworkConfig =
                CreateNodeNetworkValidationConfig(targetInfo.Appliance, networksFilter);

            DtoHaNetworksConfig haNetworksConfig = new DtoHaNetworksConfig()
            {
                Nodes = new[] { initiatorNodeNetworkConfig, targetNodeNetworkConfig }
            };

            _logger.Debug(() => $"NetworkConfig: {JsonSerializationHelper.ToJsonNew(haNetworksConfig)}");

            return haNetworksConfig;
        }

        /// <summary>
        /// Missing data turns into empty values rather than errors. With no storage network, or a
        /// network without adapters, the node gets an empty list; an adapter without IPv4
        /// properties gets empty Ip and Mask, and a missing Mtu becomes 0.
        /// </summary>
        private DtoHaNodeNetworkConfig CreateNodeNetworkValidationConfig(IStorageAppliance appliance,
            Func<DtoNetworkAdapter, bool> networksFilter)
        {
            // The storage network task is waited on synchronously through Result, and only the
            // first storage network the appliance returns is used.
            IEnumerable<DtoNetworkAdapter> networkAdapters =
                _vsaManagement.GetStorageNetwork(appliance.Id).Result.FirstOrDefault()?.Adapters?.Where(networksFilter)
                    ?.ToList() ?? Enumerable.Empty<DtoNetworkAdapter>();

            _logger.Info($"Storage communication networks: {JsonSerializationHelper.ToJsonNew(networkAdapters)}");

            List<DtoHaNetworkConfig> networksConfig = networkAdapters.Select(networkAdapter =>
                new DtoHaNetworkConfig()
                {
                    Ip = networkAdapter.IPv4Properties?.IpAddress ?? string.Empty,
                    Mask = networkAdapter.IPv4Properties?.SubnetMask ?? string.Empty,
                    Mtu = networkAdapter.Mtu ?? 0,
                    AdapterName = networkAdapter.Name,
                    Role = networkAdapter.Role
                }).ToList();

            return new DtoHaNodeNetworkConfig
            {
                NodeId = appliance.Id,
                Networks = networksConfig
            };
        }

        /// <summary>
        /// Stops at the first validator whose preparing result is not Valid. The returned list
        /// holds every result up to and including that one, so later validators are never prepared.
        /// DoActiveValidation then uses the list both to decide and to roll back.
        /// </summary>
        private List<DtoNetworkValidationPreparingResult> PrepareNetworks(DtoHaNetworksConfig networksConfig,
            ICommandContext context)
        {
            _logger.Info("Start networks preparing for validation.");

            List<DtoNetworkValidationPreparingResult> preparingResults = new List<DtoNetworkValidationPreparingResult>();

            foreach (IHaNetworkValidator networkValidator in _networkValidators)
            {
                DtoNetworkValidationPreparingResult preparingResult =
                    networkValidator.PrepareNetworks(networksConfig, context);

                preparingResults.Add(preparingResult);

                DtoNetworkValidationResult validationResult = preparingResult.ValidationResult;
                // A failed step is kept in the list before returning, so its transaction is still
                // handed to rollback.
                if (validationResult.Result != DtoNetworkValidationState.Valid)
                {
                    _logger.Warn(
                        $"HA network preparing was not successful. [Node Id: {networkValidator.NodeId}, TransactionId: {preparingResult.TransactionId} Result: {validationResult.Result}, Message: {validationResult.Message}]");
                    return preparingResults;
                }
            }

            _logger.Info("Networks preparing for validation was successful.");
            return preparingResults;
        }

        /// <summary>
        /// Every validator receives the full transaction set, including validators that were not
        /// reached when preparing stopped early.
        /// </summary>
        private void RollbackNetworks(IEnumerable<DtoTransaction> transactions, ICommandContext conrext)
        {
            _logger.Info("Rollback networks to the initial state.");

            foreach (IHaNetworkValidator networkValidator in _networkValidators)
            {
                networkValidator.RollbackNetworks(transactions, conrext);
            }

            _logger.Info("Rollback networks to the initial state is complete.");
        }

        /// <summary>
        /// Currently it holds only the same-IP check, so the list always has exactly one entry.
        /// </summary>
        private List<DtoNetworkValidationResult> DoLazyValidation(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info("Start lazy validation of the HA network config.");

            List<DtoNetworkValidationResult> validationResults = new List<DtoNetworkValidationResult>();

            DtoNetworkValidationResult checkSameIpResult = ValidateNetworksWithSameIp(networksConfig);
            validationResults.Add(checkSameIpResult);

            _logger.Info($"Validation of the same IP is completed. [Result: {checkSameIpResult.Result}, Message: {checkSameIpResult.Message}]");

            _logger.Info("Lazy validation is completed.");
            return validationResults;
        }

        /// <summary>
        /// Returns the first conflict found. Every adapter of every node is compared against all
        /// nodes, so a config with several conflicts reports just one of them.
        /// </summary>
        private DtoNetworkValidationResult ValidateNetworksWithSameIp(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info("Validate networks with same IP.");

            foreach (DtoHaNodeNetworkConfig sourceNodeNetworkConfig in networksConfig.Nodes)
            {
                foreach (DtoHaNetworkConfig sourceNetwork in sourceNodeNetworkConfig.Networks)
                {
                    (string nodeId, DtoHaNetworkConfig network)? network =
                        FindNetworkWithSameIp(sourceNodeNetworkConfig.NodeId, sourceNetwork, networksConfig);

                    if (network != null)
                    {
                        _logger.Info(
                            $"HA network config isn't valid. It contains networks with the same IP addresses: {sourceNetwork.AdapterName}, {sourceNodeNetworkConfig.NodeId} - {network.Value.nodeId}, {network.Value.network.AdapterName}");

                        return DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.AdaptersHaveSameIp,
                            string.Format(
                                Error.ERR_MSG_HA_ADAPTERS_HAVE_SAME_IP,
                                sourceNetwork.AdapterName,
                                _getStorageApplianceCommand(sourceNodeNetworkConfig.NodeId)?.HostName,
                                network.Value.network.AdapterName,
                                _getStorageApplianceCommand(network.Value.nodeId)?.HostName
                             )
                        );
                    }
                }
            }

            _logger.Info("Validate networks with same IP is completed.");
            return DtoNetworkValidationResult.Valid();
        }

        /// <summary>
        /// IPs are compared as plain strings, so the same address written in two different forms is
        /// not treated as a conflict.
        /// </summary>
        private (string nodeId, DtoHaNetworkConfig network)? FindNetworkWithSameIp(string sourceNodeId,
            DtoHaNetworkConfig sourceNetwork, DtoHaNetworksConfig networksConfig)
        {
            foreach (DtoHaNodeNetworkConfig nodes in networksConfig.Nodes)
            {
                // On the adapter's own node, the adapter itself must not count as a match, so a
                // conflict there needs a different adapter name; a second adapter on that node
                // with the same IP is still reported.
                if (nodes.NodeId == sourceNodeId)
                {
                    var networkAdapter =
                        nodes.Networks.FirstOrDefault(p =>
                            p.Ip == sourceNetwork.Ip && p.AdapterName != sourceNetwork.AdapterName);
                    if (networkAdapter == null)
                    {
                        continue;
                    }

                    return (nodes.NodeId, networkAdapter);
                }

                // On any other node, any adapter with the same IP counts, whatever its name.
                var networkWithSameIp = nodes.Networks.FirstOrDefault(p => p.Ip == sourceNetwork.Ip);
                if (networkWithSameIp != null)
                {
                    return (nodes.NodeId, networkWithSameIp);
                }
            }

            return null;
        }

        /// <summary>
        /// Validators run only when every node prepared successfully. Otherwise the preparing
        /// results, including earlier Valid ones that FilterResults later removes, are returned
        /// instead.
        /// </summary>
        private List<DtoNetworkValidationResult> DoActiveValidation(DtoHaNetworksConfig networksConfig,
            ICommandContext context)
        {
            _logger.Info("Start active validation of the HA networks.");

            List<DtoNetworkValidationResult> validationResults = new List<DtoNetworkValidationResult>();

            List<DtoNetworkValidationPreparingResult> preparingResults =
                PrepareNetworks(networksConfig, context);

            if (preparingResults.All(p => p.ValidationResult.Result == DtoNetworkValidationState.Valid))
            {
                List<DtoNetworkValidationResult> activeValidationResults = StartValidators(networksConfig);
                validationResults.AddRange(activeValidationResults);
            }
            else
            {
                validationResults.AddRange(preparingResults.Select(p => p.ValidationResult));
            }

            // Rollback runs on both branches, so prepared networks are restored whether validation
            // ran or preparing failed. The preparing results are passed directly as the
            // transactions.
            RollbackNetworks(preparingResults, context);

            return validationResults;
        }

        /// <summary>
        /// Results from every validator are collected with nothing skipped. The final log line is
        /// written whatever states the results hold.
        /// </summary>
        private List<DtoNetworkValidationResult> StartValidators(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info("Start networks validation.");

            List<DtoNetworkValidationResult> validationResults = new List<DtoNetworkValidationResult>();

            foreach (IHaNetworkValidator validator in _networkValidators)
            {
                IEnumerable<DtoNetworkValidationResult> validationResult = validator.Validate(networksConfig);
                validationResults.AddRange(validationResult);
            }

            _logger.Info("Networks validation was successful.");
            return validationResults;
        }

        /// <summary>
        /// Examples: [Valid, X, Valid] becomes [X], while [Valid, Valid] or an empty list becomes a
        /// single new Valid. Callers can therefore rely on a non-empty list.
        /// </summary>
        private List<DtoNetworkValidationResult> FilterResults(List<DtoNetworkValidationResult> validationResults)
        {

            List<DtoNetworkValidationResult> invalidResults = validationResults.Where(p => p.Result != DtoNetworkValidationState.Valid).ToList();

            if (!invalidResults.Any())
            {
                return new List<DtoNetworkValidationResult>() { DtoNetworkValidationResult.Valid() };
            }
            
            return invalidResults;
        }

        /// <summary>
        /// Only AdaptersHaveSameIp counts here; other non-Valid states do not stop Validate.
        /// </summary>
        private bool ContainsStoppingError(List<DtoNetworkValidationResult> validationResults)
        {
            return validationResults.Any(p => p.Result == DtoNetworkValidationState.AdaptersHaveSameIp);
        }

        private IHaNetworkValidator GetLocalValidator()
        {
            string localNodeId = _storageManager.LocalStorageAppliance.Id;
            // Matches on the local appliance's Id; First throws if no injected validator has that
            // NodeId.
            return _networkValidators.First(p => p.NodeId == localNodeId);
        }
    }
}
