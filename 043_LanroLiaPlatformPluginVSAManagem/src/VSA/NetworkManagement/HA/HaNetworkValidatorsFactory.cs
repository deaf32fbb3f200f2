/*
 * Builds the HA network validators for one command: a validator for the appliance this process
 * runs on, followed by one remote validator for each other appliance known to the storage manager.
 * The local validator gets a connection validator whose set of checks depends on the
 * ConnectionValidatorType passed to Create. Each remote validator reaches its node through a
 * partner-node client authenticated by a certificate-based token that carries the caller's name,
 * role and host from the command context. Appliances are looked up by id in the storage manager's
 * StorageAppliances collection, and that lookup method is also handed to several checks so they
 * can resolve nodes themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Common.Security;
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;
using RemoteNodeClient;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    /// <summary>
    /// Вспомогательный класс для создания объекта <see cref="IHaNetworkValidator"/>.
    /// </summary>
    internal class HaNetworkValidatorsFactory
    {
        /// <summary>
        /// Read on each access, so it always reflects the LocalStorageAppliance the storage manager
        /// reports at that moment.
        /// </summary>
        private string _localNodeId => _storageManager.LocalStorageAppliance.Id;
        private IStorageManager _storageManager;
        private IVSANetworkManager _vsaNetworkManager;
        private ISecurityProvider _securityProvider;
        private INetworkTransactionCoordinator _networkTransactionCoordinator;
        private IMultiNodesNetworkManagement _nodesNetworkManagement;
        private INetworkAdapterProvider _networkAdapterProvider;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="storageManager">Класс работы с appliance.</param>
        /// <param name="vsaNetworkManager">Класс менеджмента сетей.</param>
        /// <param name="securityProvider">Провайдер работы с сертификатами.</param>
        /// <param name="networkTransactionCoordinator">Координатор транзакций сетевых адаптеров.</param>
        /// <param name="nodesNetworkManagement">Класс управления настройками сети на узлах.</param>
        /// <param name="networkAdapterProvider">Провайдер для исполнения команд с сетевыми адаптерами.</param>
        public HaNetworkValidatorsFactory(
            IStorageManager storageManager,
            IVSANetworkManager vsaNetworkManager,
            ISecurityProvider securityProvider,
            INetworkTransactionCoordinator networkTransactionCoordinator,
            IMultiNodesNetworkManagement nodesNetworkManagement,
            INetworkAdapterProvider networkAdapterProvider)
        {
            _storageManager = storageManager;
            _vsaNetworkManager = vsaNetworkManager;
            _securityProvider = securityProvider;
            _networkTransactionCoordinator = networkTransactionCoordinator;
            _nodesNetworkManagement = nodesNetworkManagement;
            _networkAdapterProvider = networkAdapterProvider;
        }

        /// <summary>
        /// Создает список объектов <see cref="IHaNetworkValidator"/>.
        /// </summary>
        /// <param name="connectionValidatorType">Тип списка стратегий создания валидатора сети.</param>
        /// <param name="context">Контекст выполнения.</param>
        /// <returns>Список объектов <see cref="IHaNetworkValidator"/>.</returns>
        public List<IHaNetworkValidator> Create(ConnectionValidatorType connectionValidatorType, ICommandContext context)
        {
            var networkValidators = new List<IHaNetworkValidator>();

            // The lookup goes through the StorageAppliances indexer, so the local node must be
            // registered there before Create is called.
            var localAppliance = GetStorageApplianceById(_localNodeId);
            var connectionValidator = CreateConnectionValidator(connectionValidatorType, _nodesNetworkManagement);
            var localValidator = 
                new LocalHaNetworkValidator(localAppliance, _networkAdapterProvider, _networkTransactionCoordinator, connectionValidator);
            // The local validator is always the first element; remote validators follow in the
            // enumeration order of StorageAppliances.Values.
            networkValidators.Add(localValidator);

            // The local node is excluded by comparing ids. With three registered appliances, this
            // list holds the two others and the result holds three validators.
            var remoteAppliances = _storageManager.StorageAppliances.Values.Where(p => p.Id != _localNodeId).ToList();
            if (!remoteAppliances.Any())
            {
                return networkValidators;
            }

            foreach (var remoteNode in remoteAppliances)
            {
                var remoteValidator = CreateRemoteValidator(remoteNode, context);
                networkValidators.Add(remoteValidator);
            }

            return networkValidators;
        }

        /// <summary>
        /// Every case wraps its checks in AllAvailableConnectionValidator and includes
        /// PingValidator and MtuValidator. The case name says what is left out: IgnoreBandwidth
        /// drops BandwidthValidator, IgnoreDuplicates drops IpDuplicateValidator, and the last case
        /// drops both.
        /// </summary>
        private IConnectionValidator CreateConnectionValidator(
            ConnectionValidatorType connectionValidatorType,
            IMultiNodesNetworkManagement nodesNetworkManagement)
        {
            // Looked up again here because the individual checks are built with the local
            // appliance.
            var localAppliance = GetStorageApplianceById(_localNodeId);
            switch (connectionValidatorType)
            {
                case ConnectionValidatorType.AllAvailable:
                    {
                        // New Arping and Ping instances are created on each call, so validators
                        // built by separate Create calls do not share them.
                        var networkValidators = new INetworkValidator[]
                        {
                            new IpDuplicateValidator(new Arping(), _vsaNetworkManager, localAppliance),
                            new PingValidator(localAppliance, GetStorageApplianceById, new Ping()),
                            new MtuValidator(localAppliance, GetStorageApplianceById),
                            new BandwidthValidator(localAppliance, GetStorageApplianceById, nodesNetworkManagement)
                        };
                        var connectionValidator = new AllAvailableConnectionValidator(networkValidators);
                        return connectionValidator;
                    }

                case ConnectionValidatorType.IgnoreBandwidth:
                    {
                        var networkValidators = new INetworkValidator[]
                        {
                            new IpDuplicateValidator(new Arping(), _vsaNetworkManager, localAppliance),
                            new PingValidator(localAppliance, GetStorageApplianceById, new Ping()),
                            new MtuValidator(localAppliance, GetStorageApplianceById)
                        };
                        var connectionValidator = new AllAvailableConnectionValidator(networkValidators);
                        return connectionValidator;
                    }

                case ConnectionValidatorType.IgnoreDuplicates:
                    {
                        var networkValidators = new INetworkValidator[]
                        {
                            new PingValidator(localAppliance, GetStorageApplianceById, new Ping()),
                            new MtuValidator(localAppliance, GetStorageApplianceById),
                            new BandwidthValidator(localAppliance, GetStorageApplianceById, nodesNetworkManagement)
                        };
                        var connectionValidator = new AllAvailableConnectionValidator(networkValidators);
                        return connectionValidator;
                    }

                case ConnectionValidatorType.IgnoreDuplicatesAndBandwidth:
                    {
                        var networkValidators = new INetworkValidator[]
                        {
                            new PingValidator(localAppliance, GetStorageApplianceById, new Ping()),
                            new MtuValidator(localAppliance, GetStorageApplianceById)
                        };
                        var connectionValidator = new AllAvailableConnectionValidator(networkValidators);
                        return connectionValidator;
                    }

                default:
                    // Any other enum value throws, so Create fails before any validator has been
                    // built.
                    throw new NotImplementedException("Connection validator type not supported.");
            }
        }

        /// <summary>
        /// The token is built for the remote node's IP and the caller details from
        /// context.Metadata. The client is created for that same IP, and the validator is tagged
        /// with the node's Id so its results can be matched to the node.
        /// </summary>
        private RemoteHaNetworkValidator CreateRemoteValidator(IStorageAppliance remoteNode, ICommandContext context)
        {
            var tokenGenerator =
                new TokenGeneratorByCertificate(
                    _securityProvider,
                    remoteNode.Ip,
                    context.Metadata.CallerName,
                    context.Metadata.CallerRole,
                    context.Metadata.CallerHost);

            var tokenBasedPartnerNodeClientFactory = new PartnerNodeClientFactoryBasedToken(tokenGenerator);

            var partnerNodeClient = tokenBasedPartnerNodeClientFactory.Create(remoteNode.Ip);

            var remoteValidator = new RemoteHaNetworkValidator(
                remoteNode.Id,
                partnerNodeClient);
            return remoteValidator;
        }

        /// <summary>
        /// Also passed as a delegate to the ping, MTU and bandwidth checks, so any node id they
        /// resolve must be registered in StorageAppliances.
        /// </summary>
        private IStorageAppliance GetStorageApplianceById(string nodeId) => _storageManager.StorageAppliances[nodeId];
    }
}
