/*
 * Request to apply an access rights action for one initiator on one virtual disk of a node.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk
{
    public class DtoChangeAccessRightsParams
    {
        public string NodeId { get; set; }
        public string VirtualDiskId { get; set; }
        public string InitiatorId { get; set; }
        public DtoAccessRightsAction Action { get; set; }
    }
}
