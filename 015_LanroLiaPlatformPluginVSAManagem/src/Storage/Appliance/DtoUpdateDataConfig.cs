/*
 * Carries only a node id for a data configuration update request.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoUpdateDataConfig
    {
        public string NodeId { get; set; }
    }
}
