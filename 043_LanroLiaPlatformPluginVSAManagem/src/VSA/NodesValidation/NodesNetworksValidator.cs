using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NodesValidation
{
    /// <summary>
    /// Checks the links from the local node to every other node of an HA configuration with the ping
    /// and MTU checks: over the replication networks, or, when a witness takes part, over the
    /// management and then the data networks (one of them passing is enough). Returns the first
    /// finding, or Valid.
    /// </summary>
    internal class NodesNetworksValidator
    {
        private readonly IStorageManager _storageManager;

        public NodesNetworksValidator(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public DtoNetworkValidationResult ValidateNetworksBetweenNodes(List<DtoApplianceInfo> nodes, ICommandContext context)
        {
            var localAppliance = _storageManager.LocalStorageAppliance;
            // When the local node is missing from the list, it counts as a storage node. Its links
            // then use the replica networks unless the target is a witness.
            var source = nodes.FirstOrDefault(p => p.Appliance.Id == localAppliance.Id)
                         ?? new DtoApplianceInfo(localAppliance, DtoStorageNodeType.MiveRelStorage);
            var connectionValidator = new AllAvailableConnectionValidator(
                new PingValidator(localAppliance, GetStorageApplianceById, new Ping()),
                new MtuValidator(localAppliance, GetStorageApplianceById));

            // The local node is never a target. An empty list, or a list holding only the local
            // node, returns Valid.
            foreach (var target in nodes.Where(p => p.Appliance.Id != localAppliance.Id))
            {
                // A witness at either end is checked over Management, falling back to ISCSI. Other
                // pairs are checked over Replica only.
                var roles = source.Type == DtoStorageNodeType.MiveRelWitness || target.Type == DtoStorageNodeType.MiveRelWitness
                    ? new[] { DtoNetworkAdapterRoleType.Management, DtoNetworkAdapterRoleType.ISCSI }
                    : new[] { DtoNetworkAdapterRoleType.Replica };

                List<DtoNetworkValidationResult> failures = null;
                foreach (var role in roles)
                {
                    var results = connectionValidator
                        .CheckConnectionToRemoteNode(GetNetworks(source.Appliance, role), GetNetworks(target.Appliance, role))
                        .Where(p => p.Result != DtoNetworkValidationState.Valid)
                        .ToList();
                    // A role with no non-valid result makes the pair pass and drops the findings
                    // kept from an earlier role.
                    if (!results.Any())
                    {
                        failures = null;
                        break;
                    }

                    // Only the first failing role's findings are kept, so when both fail the
                    // Management finding is reported.
                    failures ??= results;
                }

                // The first failing target ends the check, and later nodes are not checked.
                if (failures != null)
                {
                    return failures.First();
                }
            }

            return DtoNetworkValidationResult.Valid();
        }

        public static bool IsValidationCriticalError(DtoNetworkValidationResult result)
            => result.Result != DtoNetworkValidationState.Valid;

        private static DtoHaNodeNetworkConfig GetNetworks(IStorageAppliance appliance, DtoNetworkAdapterRoleType role)
        {
            // Blocks on the network query, once per target and role.
            var adapters = appliance.GetNodeNetworkAsync().GetAwaiter().GetResult().Adapters.Where(p => p.Role == role);
            return new DtoHaNodeNetworkConfig
            {
                NodeId = appliance.Id,
                Networks = adapters.Select(p => new DtoHaNetworkConfig
                {
                    AdapterName = p.Name,
                    Role = p.Role,
                    Ip = p.IPv4Properties?.IpAddress ?? string.Empty,
                    Mask = p.IPv4Properties?.SubnetMask ?? string.Empty,
                    Mtu = p.Mtu ?? 0
                }).ToList()
            };
        }

        private IStorageAppliance GetStorageApplianceById(string nodeId) => _storageManager.StorageAppliances[nodeId];
    }
}
