namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// A physical disk named on one node.
    /// </summary>
    public class DtoDiskIdentity
    {
        public string NodeId { get; set; } = string.Empty;

        public string DiskName { get; set; } = string.Empty;
    }
}
