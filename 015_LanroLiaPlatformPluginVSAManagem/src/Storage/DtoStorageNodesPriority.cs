namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Priority of a storage node (e.g. in HA synchronisation).
    /// </summary>
    public class DtoStorageNodesPriority
    {
        public string NodeId { get; set; }

        public int Priority { get; set; }
    }
}
