/*
 * Carries the connection settings, node type, login credentials and sync interfaces used to update
 * a storage node's configuration.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoStorageNodeUpdateConfig : DtoBase
    {
        public string Ip { get; set; } = string.Empty;
        public int Port { get; set; }
        public DtoStorageNodeType Type { get; set; }
        /// <summary>
        /// Login and Password are public fields, not properties.
        /// </summary>
        public string Login = string.Empty;
        public string Password = string.Empty;
        public IEnumerable<DtoSyncInterface> SyncInterfaces { get; set; } = new List<DtoSyncInterface>();
    }
}
