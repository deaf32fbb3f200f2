/*
 * Runs the local node's part of an HA network check in three phases. PrepareNetworks finds this
 * node's entry in the config and stores the current state of the matching adapters as a
 * transaction in the coordinator. It then applies the requested IP, mask and MTU to each adapter
 * and enables it, returning a result that carries the transaction id. Validate runs the injected
 * connection validator from the local node's networks against every other node in the config and
 * collects the results. RollbackNetworks takes this node's transactions, restores each saved
 * adapter state that differs from the current one, and ends the transaction afterwards, even if
 * restoring fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    /// <summary>
    /// Провайдер валидатора настроек сетевых адаптеров локальной машины.
    /// </summary>
    internal class LocalHaNetworkValidator : IHaNetworkValidator
    {
        /// <summary>
        /// Used to pick this node's entry from the config and this node's transactions from the
        /// full transaction list.
        /// </summary>
        public string NodeId => _appliance.Id;
        private readonly INetworkAdapterProvider _networkAdapterProvider;
        private readonly IStorageAppliance _appliance;
        private readonly INetworkTransactionCoordinator _networkTransactionCoordinator;
        private readonly IConnectionValidator _connectionValidator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="localAppliance">Информация о локальной машине.</param>
        /// <param name="networkAdapterProvider">Провайдер для исполнения команд с сетевыми адаптерами.</param>
        /// <param name="connectionValidator">Класс проверки соединения на предмет различных ошибок при настройке сетей.</param>
        /// <param name="networkTransactionCoordinator">Координатор транзакций сетевых адаптеров.</param>
        public LocalHaNetworkValidator(
            IStorageAppliance localAppliance,
            INetworkAdapterProvider networkAdapterProvider,
            INetworkTransactionCoordinator networkTransactionCoordinator,
            IConnectionValidator connectionValidator)
        {
            _appliance = localAppliance;
            _networkAdapterProvider = networkAdapterProvider;
            _networkTransactionCoordinator = networkTransactionCoordinator;
            _connectionValidator = connectionValidator;
        }

        /// <inheritdoc />
        public DtoNetworkValidationPreparingResult PrepareNetworks(DtoHaNetworksConfig networksConfig, ICommandContext context)
        {
            _logger.Info($"Start local networks preparing. [Node Id: {NodeId}, Node Name: {_appliance.HostName}, Node Ip: {_appliance.Ip}]");

            // The null-conditional makes a missing node give null. Both null and an empty network
            // list return Valid through the two-argument constructor, with no transaction id and
            // no adapter changes.
            var nodeNetworks = networksConfig.Nodes.FirstOrDefault(p => p.NodeId == NodeId)?.Networks.ToList();
            if (nodeNetworks == null || !nodeNetworks.Any())
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not prepared to the network config validation on the current host.");
                return new DtoNetworkValidationPreparingResult(DtoNetworkValidationResult.Valid(), NodeId);
            }

            _logger.Info($"Local networks config: {JsonSerializationHelper.ToJsonNew(nodeNetworks)}");

            ValidationTransaction transaction;
            try
            {
                // The transaction is saved before any adapter is changed, so a later rollback can
                // restore the state from before preparation.
                transaction = CreateTransaction(nodeNetworks);
            }
            catch (Exception ex)
            {
                _logger.Error($"Unable to create transaction: {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");
                var validationError = DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.NetworkMisconfigured, Error.ERR_MSG_HA_NETWORK_MISCONFIGURED);
                // If saving fails, no adapter has been touched yet, so the result carries an empty
                // transaction id.
                return new DtoNetworkValidationPreparingResult(validationError, NodeId, string.Empty);
            }

            try
            {
                // Adapters are changed one after another, so a failure partway leaves the earlier
                // ones changed. For that reason the error result still carries transaction.Id,
                // which lets the caller roll them back.
                PrepareNetworks(nodeNetworks, context);
            }
            catch (Exception ex)
            {
                _logger.Error($"Prepare local network error: {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");
                var validationError = DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.NetworkMisconfigured, Error.ERR_MSG_HA_NETWORK_MISCONFIGURED);
                return new DtoNetworkValidationPreparingResult(validationError, NodeId, transaction.Id);
            }

            return new DtoNetworkValidationPreparingResult(DtoNetworkValidationResult.Valid(), NodeId, transaction.Id);
        }

        /// <inheritdoc />
        public IEnumerable<DtoNetworkValidationResult> Validate(DtoHaNetworksConfig networksConfig)
        {
            // Unlike PrepareNetworks, this checks only that the node is present. A present node
            // with no networks is still validated against the others.
            var localNodeHaNetworks = networksConfig.Nodes.FirstOrDefault(node => node.NodeId == NodeId);
            if (localNodeHaNetworks is null)
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not validated on the current host.");
                return new[]
                {
                    DtoNetworkValidationResult.Valid()
                };
            }

            var validationResults = new List<DtoNetworkValidationResult>();
            // Every other node in the config is checked, and the per-node results are flattened
            // into one list. If the local node is the only entry, the list is empty.
            foreach (var remoteNode in networksConfig.Nodes)
            {
                if (remoteNode.NodeId == NodeId)
                {
                    continue;
                }

                var nodeValidationResults = _connectionValidator.CheckConnectionToRemoteNode(localNodeHaNetworks, remoteNode);

                validationResults.AddRange(nodeValidationResults);
            }

            return validationResults;
        }

        /// <summary>
        /// Сбрасывает настройки сетевых адаптеров к состоянию сохраненному после завершения подготовки.
        /// </summary>
        /// <param name="allTransactions">Все транзакции настроек сетей.</param>
        /// <param name="context">Контекст выполнения.</param>
        public void RollbackNetworks(IEnumerable<DtoTransaction> allTransactions, ICommandContext context)
        {
            // Only transactions whose NodeId equals this node's id are kept, so one shared
            // transaction list can be passed to every node's validator.
            var localValidationTransactionsIds = allTransactions
                .Where(p => p.NodeId == NodeId)
                .ToList();

            if (!localValidationTransactionsIds.Any())
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not rollback to the initial state on the current host.");
                return;
            }

            // Transactions are rolled back in order. An exception from one is rethrown, so any
            // transactions after it are not processed.
            RollbackNetworksToInitialState(localValidationTransactionsIds.Select(p => p.TransactionId), context);
        }

        private ValidationTransaction CreateTransaction(List<DtoHaNetworkConfig> localNetworks)
        {
            // Adapter names are matched case-insensitively. Config entries with no matching
            // adapter add nothing, so the saved list may be shorter than the config, or empty.
            var adapters = GetLocalNetworkAdapters()
                .Where(p => localNetworks.Any(localNetwork => localNetwork.AdapterName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase)))
                .ToList();

            return SaveInitialNetworksSettings(adapters);
        }

        private List<DtoNetworkAdapter> GetLocalNetworkAdapters() => _networkAdapterProvider.GetAdapters();

        private void PrepareNetworks(IEnumerable<DtoHaNetworkConfig> localNetworks, ICommandContext context)
        {
            foreach (var localNetwork in localNetworks)
            {
                PrepareNetwork(localNetwork, context);
            }
        }

        private void PrepareNetwork(DtoHaNetworkConfig networkConfig, ICommandContext context)
        {
            _logger.Info($"Start preparing local network for validation. [Network config: {JsonSerializationHelper.ToJsonNew(networkConfig)}]");

            // The adapter list is fetched again for each network, so it reflects changes made
            // while preparing earlier networks.
            var adapter = GetLocalNetworkAdapters().FirstOrDefault(p => p.Name.Equals(networkConfig.AdapterName, StringComparison.InvariantCultureIgnoreCase));
            // A missing adapter is only logged. Preparation continues with the next network, and
            // the overall result can still be Valid.
            if (adapter == null)
            {
                _logger.Error("Network adapter not found.");
                return;
            }

            if (!NeedChangeAdapterSettings(networkConfig, adapter))
            {
                _logger.Info($"Network adapter '{networkConfig.AdapterName}' already has the same settings. Skip the adapter configuration step.");
                return;
            }

            SetNetworkSettings(adapter.Id, networkConfig, context);
        }

        /// <summary>
        /// A change is needed if IP, mask or MTU differ from the requested values, or if the
        /// adapter is not Up. When IPv4Properties is null, the current IP and mask compare as null,
        /// so a non-null requested IP forces a change. For example, a requested MTU of 9000 against
        /// a current 1500 returns true.
        /// </summary>
        private bool NeedChangeAdapterSettings(DtoHaNetworkConfig networkConfig, DtoNetworkAdapter networkAdapter)
        {
            if (networkConfig.Ip != networkAdapter.IPv4Properties?.IpAddress)
            {
                return true;
            }

            if (networkConfig.Mask != networkAdapter.IPv4Properties?.SubnetMask)
            {
                return true;
            }

            if (networkConfig.Mtu != networkAdapter.Mtu)
            {
                return true;
            }

            if (networkAdapter.Status != NetworkAdapterStatusDto.Up)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The rollback comparison checks the same four fields between the saved and current
        /// adapter. Gateway, DNS servers, DHCP and Autoconnect are not compared, so a difference
        /// only in those does not trigger a restore.
        /// </summary>
        private bool NeedChangeAdapterSettings(DtoNetworkAdapter initialNetworkAdapter, DtoNetworkAdapter networkAdapter)
        {
            if (initialNetworkAdapter.IPv4Properties?.IpAddress != networkAdapter.IPv4Properties?.IpAddress)
            {
                return true;
            }

            if (initialNetworkAdapter.IPv4Properties?.SubnetMask != networkAdapter.IPv4Properties?.SubnetMask)
            {
                return true;
            }

            if (initialNetworkAdapter.Mtu != networkAdapter.Mtu)
            {
                return true;
            }

            if (initialNetworkAdapter.Status != networkAdapter.Status)
            {
                return true;
            }

            return false;
        }

        private void RollbackNetworksToInitialState(IEnumerable<string> transactionsIds, ICommandContext context)
        {
            foreach (var transactionId in transactionsIds)
            {
                RollbackNetworkToInitialState(transactionId, context);
            }
        }

        private void RollbackNetworkToInitialState(string transactionId, ICommandContext context)
        {
            _logger.Info($"Try to rollback transaction with ID '{transactionId}'.");
            // The saved settings are read outside the try block, so the finally block that ends
            // the transaction is reached only after this read returns.
            var initialAdaptersSettings = GetInitialAdapterSettings(transactionId).ToList();

            try
            {
                // Restores each saved adapter in turn. The first failure stops the loop, leaving
                // the remaining adapters of this transaction unrestored.
                foreach (var initialAdaptersSetting in initialAdaptersSettings)
                {
                    RollbackNetworkToInitialState(initialAdaptersSetting, context);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Rollback network adapters settings not completed. [TransactionId: {transactionId}, Error: {ex.Message}]");
                _logger.Debug("Stack trace: " + ex.StackTrace);
                throw;
            }
            finally
            {
                // The transaction is ended whether the restore succeeded or threw, so its saved
                // state is removed either way. Any exception still propagates to the caller after
                // this runs.
                EndTransaction(transactionId);
            }
        }

        private void RollbackNetworkToInitialState(DtoNetworkAdapter initialAdaptersSettings, ICommandContext context)
        {
            // During rollback, adapters are matched by Id, whereas preparation matches them by
            // name.
            var networkAdapter = GetLocalNetworkAdapters().FirstOrDefault(p => p.Id == initialAdaptersSettings.Id);
            if (networkAdapter == null)
            {
                _logger.Error($"Network adapter not found. [Name: '{initialAdaptersSettings.Name}', Id: {initialAdaptersSettings.Id}]");
                return;
            }

            if (!NeedChangeAdapterSettings(initialAdaptersSettings, networkAdapter))
            {
                _logger.Info($"Network adapter '{networkAdapter.Name}' already has the same settings. Skip the adapter configuration step.");
                return;
            }

            // Applies the full saved state, including gateway, DNS servers, DHCP and Autoconnect,
            // not just the fields that were compared.
            SetNetworkSettings(initialAdaptersSettings, context);
        }

        private ValidationTransaction SaveInitialNetworksSettings(List<DtoNetworkAdapter> networkAdapters)
        {
            _logger.Info($"Save network adapters data. Data: {JsonSerializationHelper.ToJsonNew(networkAdapters)}");
            return _networkTransactionCoordinator.CreateTransaction(networkAdapters);
        }

        private List<DtoNetworkAdapter> GetInitialAdapterSettings(string transactionId)
        {
            _logger.Info($"Get initial state of a network adapter. [Transaction ID: '{transactionId}']");
            var transaction = _networkTransactionCoordinator.GetTransaction(transactionId);

            // A missing transaction yields an empty list, so nothing is restored, but the caller
            // still ends the transaction id.
            if (transaction == null)
            {
                _logger.Warn($"Network validation transaction '{transactionId}' was not found.");
                return new List<DtoNetworkAdapter>();
            }

            var networkAdapters = transaction.AdaptersSettings.ToList();
            _logger.Info($"Get initial state of a network adapters. Adapter initial data: {JsonSerializationHelper.ToJsonNew(networkAdapters)}");
            return networkAdapters;
        }

        private void EndTransaction(string transactionId)
        {
            _logger.Info($"Remove initial network adapters data. [TransactionId: {transactionId}]");
            _networkTransactionCoordinator.EndTransaction(transactionId);
        }

        private void SetNetworkSettings(string adapterId, DtoHaNetworkConfig networkConfig, ICommandContext context)
        {
            _logger.Info($"Change local network adapter settings. [Adapter id: {adapterId}]");

            // Only the name, IP, mask and MTU come from the config, and the adapter is always
            // enabled. Other settings fields keep whatever defaults DtoNetworkAdapterSettings
            // gives them.
            var adapterSettings = new DtoNetworkAdapterSettings
            {
                Name = networkConfig.AdapterName,
                IPv4Settings = new DtoNetworkAdapterIPv4Settings
                {
                    IpAddress = networkConfig.Ip,
                    SubnetMask = networkConfig.Mask
                },
                Mtu = networkConfig.Mtu,
                IsEnabled = true
            };

            _networkAdapterProvider.ChangeNetworkAdapterSettings(adapterId, adapterSettings);
            _logger.Info($"Change local network adapter settings was completed. [Adapter id: {adapterId}]");
        }

        private void SetNetworkSettings(DtoNetworkAdapter initialNetworkAdapter, ICommandContext context)
        {
            var networkAdapterId = initialNetworkAdapter.Id;
            _logger.Info($"Change local network adapter settings. [Adapter id: {networkAdapterId}]");

            // IsEnabled is true only if the saved status was Up. Any other saved status restores
            // the adapter as disabled.
            var adapterSettings = new DtoNetworkAdapterSettings
            {
                Name = initialNetworkAdapter.Name,
                IPv4Settings = new DtoNetworkAdapterIPv4Settings
                {
                    IpAddress = initialNetworkAdapter.IPv4Properties?.IpAddress,
                    SubnetMask = initialNetworkAdapter.IPv4Properties?.SubnetMask,
                    Gateway = initialNetworkAdapter.IPv4Properties?.Gateway,
                    DnsServers = initialNetworkAdapter.IPv4Properties?.DnsServers,
                    IsDhcpEnabled = initialNetworkAdapter.IPv4Properties?.IsDhcpEnabled
                },
                Autoconnect = initialNetworkAdapter.Autoconnect,
                Mtu = initialNetworkAdapter.Mtu,
                IsEnabled = initialNetworkAdapter.Status == NetworkAdapterStatusDto.Up
            };

            _networkAdapterProvider.ChangeNetworkAdapterSettings(networkAdapterId, adapterSettings);
            _logger.Info($"Change local network adapter settings was completed. [Adapter id: {networkAdapterId}]");
        }
    }
}
