/*
 * Contract for checking the connection from the local node's network configuration to a remote
 * node's, returning one list of validation results; both sides use the same DtoHaNodeNetworkConfig
 * type.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    interface IConnectionValidator
    {
        List<DtoNetworkValidationResult> CheckConnectionToRemoteNode(DtoHaNodeNetworkConfig localNetworksConfig, 
            DtoHaNodeNetworkConfig nodeNetworkConfig);
    }
}
