/*
 * Reads and assigns adapter roles by interface name.
 */
using System.Collections.Generic;
namespace LanroLia.Storage.Management.NetworkManagement
{
    public interface INetworkAdapterRoleProvider
    {
        /// <summary>
        /// The management adapter is a single name, while iSCSI and replica roles can each cover
        /// many names.
        /// </summary>
        string GetManagementAdapterName();
        IEnumerable<string> GetIscsiAdaptersNames();
        IEnumerable<string> GetReplicaAdaptersNames();
        /// <summary>
        /// Setters and removers take an IP address together with an interface name.
        /// </summary>
        void SetManagementAdapter(string ipAddress, string interfaceName);
        void SetIscsiAdapter(string ipAddress, string interfaceName);
        void RemoveIscsiAdapter(string ipAddress, string interfaceName);
        void SetReplicaAdapter(string ipAddress, string interfaceName);
        void RemoveReplicaAdapter(string ipAddress, string interfaceName);
    }
}
