using System.Collections.Generic;

namespace MiveRel.Service.Client.Common.Types
{
    /// <summary>
    /// A node of the storage service: where to reach it and, as an HA partner, its storage,
    /// target, role, journal folder and the interfaces its channels use.
    /// </summary>
    public class MiverelStorageNodeParam
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string StorageLocation { get; set; }
        public string StorageName { get; set; }
        public string TargetName { get; set; }
        public MiverelHaNodeType NodeType { get; set; } = MiverelHaNodeType.Sync;
        public string SyncJournalPath { get; set; }
        public List<MiverelInterface> Interfaces { get; set; } = new List<MiverelInterface>();
    }
}
