/*
 * Declares how adapters are given the management, iSCSI or replica role and read back by name. The
 * management role holds one name, while iSCSI and replica return collections and have matching set
 * and remove calls.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal interface INetworkAdapterRoleProvider
    {
        string GetManagementAdapterName();
        IEnumerable<string> GetIscsiAdaptersNames();
        IEnumerable<string> GetReplicaAdaptersNames();
        void SetManagementAdapter(string ipAddress, string interfaceName);
        void SetIscsiAdapter(string ipAddress, string interfaceName);
        void RemoveIscsiAdapter(string ipAddress, string interfaceName);
        void SetReplicaAdapter(string ipAddress, string interfaceName);
        void RemoveReplicaAdapter(string ipAddress, string interfaceName);
    }
}
