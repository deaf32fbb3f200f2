using LanroLia.Common.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// A platform task together with the node it runs on.
    /// </summary>
    public class VsaTask : DtoTask
    {
        public string NodeId { get; set; }
    }
}
