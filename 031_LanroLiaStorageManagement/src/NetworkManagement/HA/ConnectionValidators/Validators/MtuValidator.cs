/*
 * Compares the MTU of one local HA network with each network of a remote node and returns one
 * misconfiguration result per mismatch. ValidateAsync runs the check synchronously and wraps the
 * list in a completed task. The remote appliance is resolved once from the remote node id, and its
 * host name goes into the message. The remote network's role picks the message template.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;

namespace LanroLia.Storage.Management.NetworkManagement.HA.ConnectionValidators.Validators;
///<inheritdoc cref="INetworkValidator"/>
internal class MtuValidator : INetworkValidator
{
    /// <summary>
    /// Local appliance; its HostName names the source side in error messages.
    /// </summary>
    private readonly LanroLia.Storage.Management.Interfaces.IStorageAppliance _appliance;
    /// <summary>
    /// Resolves a node id to its appliance; called once per validation.
    /// </summary>
    private readonly GetStorageAppliance _getStorageApplianceCommand;
    private readonly NLog.ILogger _logger = LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger();

    /// <summary>
    /// Read on each access, so messages use the appliance's current host name.
    /// </summary>
    private string _nodeName => _appliance.HostName;

    /// <summary>
    ///     Confgiure a validator
    /// </summary>
    public MtuValidator(LanroLia.Storage.Management.Interfaces.IStorageAppliance appliance, GetStorageAppliance getStorageApplianceCommand)
    {
        _appliance = appliance;
        _getStorageApplianceCommand = getStorageApplianceCommand;
    }

    ///<inheritdoc cref="INetworkValidator.ValidateAsync"/>
    public Task<List<DtoNetworkValidationResult>> ValidateAsync(DtoNodeHaNetworkConfig sourceNetwork,
        DtoHaNodeNetworkConfig remoteNodeNetworks)
    {
        // An empty remote network list yields an empty result list.
        return Task.FromResult(CheckMtuSettings(sourceNetwork, remoteNodeNetworks));
    }

    /// <summary>
    ///     Check MTU size of the network
    /// </summary>
    private List<DtoNetworkValidationResult> CheckMtuSettings(DtoNodeHaNetworkConfig sourceNetwork,
        DtoHaNodeNetworkConfig remoteNodeNetworks)
    {
        _logger.Info("Check MTU settings.");
        var nodeId = remoteNodeNetworks.NodeId;
        // Looked up before the loop, so it runs even when every MTU matches.
        var remoteAppliance = _getStorageApplianceCommand(nodeId);

        var result = new List<DtoNetworkValidationResult>();
        foreach (var remoteNetwork in remoteNodeNetworks.Networks)
        {
            // Example: source MTU 9000 with remote networks at 9000 and 1500 yields one result,
            // for the 1500 network.
            if (remoteNetwork.Mtu != sourceNetwork.Mtu)
            {
                var errorMessage = GetDifferentMtuErrorMessage(sourceNetwork, remoteNetwork, remoteAppliance);
                _logger.Info("Generate the MtuSizeInconsistencyDetected validation error: " + errorMessage);
                var validationResult = DtoNetworkValidationResult.Misconfigured(
                    DtoNetworkValidationState.MtuSizeInconsistencyDetected,
                    errorMessage,
                    sourceNetwork,
                    new DtoNodeHaNetworkConfig(remoteNetwork, nodeId)
                );
                result.Add(validationResult);
            }
        }

        return result;
    }

    private string GetDifferentMtuErrorMessage(DtoHaNetworkConfig sourceNetwork, DtoHaNetworkConfig targetNetwork,
        LanroLia.Storage.Management.Interfaces.IStorageAppliance remoteAppliance)
    {
        // The remote network's role chooses the template; every branch passes source adapter,
        // local host, remote adapter, remote host and source MTU in that order.
        if (targetNetwork.Role == LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapterRoleType.ISCSI)
        {
            return string.Format(
                LocalizationResources.Error.ERR_MSG_HA_DATA_NETWORK_DIFFERENT_MTU,
                sourceNetwork.AdapterName, _nodeName, targetNetwork.AdapterName, remoteAppliance.HostName,
                sourceNetwork.Mtu);
        }

        if (targetNetwork.Role == LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapterRoleType.Replica)
        {
            return string.Format(
                LocalizationResources.Error.ERR_MSG_HA_REPLICA_NETWORK_DIFFERENT_MTU,
                sourceNetwork.AdapterName, _nodeName, targetNetwork.AdapterName, remoteAppliance.HostName,
                sourceNetwork.Mtu);
        }

        // Roles other than ISCSI and Replica get the generic message.
        return string.Format(
            LocalizationResources.Error.ERR_MSG_HA_NETWORK_DIFFERENT_MTU,
            sourceNetwork.AdapterName, _nodeName, targetNetwork.AdapterName, remoteAppliance.HostName, sourceNetwork.Mtu);
    }
}
