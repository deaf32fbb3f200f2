/*
 * Role provider for Windows hosts that answers only the management adapter query, using the first
 * enabled adapter reported by INetworkManager. Every iSCSI and replica query and every set or
 * remove call throws NotSupportedException.
 */
using INetworkAdapterRoleProvider = LanroLia.Storage.Management.NetworkManagement.INetworkAdapterRoleProvider;
using LanroLia.NetworkManager.Network;
using LanroLia.Storage.Management;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal class WindowsNetworkAdapterRoleProvider : INetworkAdapterRoleProvider
    {
        private INetworkManager _networkManager;

        public WindowsNetworkAdapterRoleProvider(INetworkManager networkManager)
        {
            _networkManager = networkManager;
        }

        public string GetManagementAdapterName()
        {
            // Order follows GetNetworkAdapters, so the management adapter is whichever enabled
            // adapter comes first. With none enabled the result is null rather than the empty
            // string NetworkAdapterRoleProvider returns.
            return _networkManager.GetNetworkAdapters().FirstOrDefault(p => p.IsEnabled)?.Name;
        }

        public IEnumerable<string> GetIscsiAdaptersNames()
        {
            throw new NotSupportedException();
        }

        public void SetManagementAdapter(string ipAddress, string interfaceName)
        {
            throw new NotSupportedException();
        }

        public void SetIscsiAdapter(string ipAddress, string interfaceName)
        {
            throw new NotSupportedException();
        }

        public void RemoveIscsiAdapter(string ipAddress, string interfaceName)
        {
            throw new NotSupportedException();
        }

        public void SetReplicaAdapter(string ipAddress, string interfaceName)
        {
            throw new NotSupportedException();
        }

        public void RemoveReplicaAdapter(string ipAddress, string interfaceName)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<string> GetReplicaAdaptersNames()
        {
            throw new NotSupportedException();
        }
    }
}
