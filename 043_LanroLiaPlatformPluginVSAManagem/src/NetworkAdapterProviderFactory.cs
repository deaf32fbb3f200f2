/*
 * Builds a NetworkAdapterProvider from a single INetworkManager. Create wires three parts. The
 * first is a handler that gets the host name through a delegate and takes its allowed actions from
 * GetAvailableActions. The second is a role provider chosen by the operating system at run time.
 * The third is the network manager itself. Each call to Create builds new instances of all three.
 */
using INetworkAdapterRoleProvider = LanroLia.Storage.Management.NetworkManagement.INetworkAdapterRoleProvider;
using NetworkAdapterProvider = LanroLia.Storage.Management.NetworkManagement.NetworkAdapterProvider;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.NetworkManager.Network;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    internal class NetworkAdapterProviderFactory
    {
        private readonly INetworkManager _networkManager;

        public NetworkAdapterProviderFactory(INetworkManager networkManager)
        {
            _networkManager = networkManager;
        }

        public NetworkAdapterProvider Create()
        {
            var networkAdapterManagerHandler = new NetworkAdapterManagerHandler(
                () => _networkManager.HostName,
                GetAvailableActions);

            var networkAdapterRoleProvider = CreateNetworkAdapterRoleProvider(_networkManager);

            return new NetworkAdapterProvider(
                networkAdapterManagerHandler,
                _networkManager,
                networkAdapterRoleProvider);
        }

        private INetworkAdapterRoleProvider CreateNetworkAdapterRoleProvider(INetworkManager networkManager)
        {
            // On Linux the role provider is built without the network manager; on every other OS
            // the Windows provider gets it.
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return new NetworkAdapterRoleProvider();
            }

            return new WindowsNetworkAdapterRoleProvider(networkManager);
        }

        /// <summary>
        /// Always returns exactly one entry: Disable for an adapter that is Up, Enable for any other
        /// status.
        /// </summary>
        private IReadOnlyList<DtoNetworkAdapterActionType> GetAvailableActions(DtoNetworkAdapter adapter)
        {
            return new List<DtoNetworkAdapterActionType>
            {
                adapter.Status == NetworkAdapterStatusDto.Up
                    ? DtoNetworkAdapterActionType.Disable
                    : DtoNetworkAdapterActionType.Enable
            };

        }
    }
}
