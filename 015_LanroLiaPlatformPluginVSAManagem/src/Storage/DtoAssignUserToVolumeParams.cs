/*
 * Immutable request naming a node, a volume and a user to assign to it; the constructor sets all
 * three, and the properties have no setters.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoAssignUserToVolumeParams : DtoBase
    {
        public DtoAssignUserToVolumeParams(string nodeId, string volumeId, string userName)
        {
            NodeId = nodeId;
            VolumeId = volumeId;
            UserName = userName;
        }

        public string NodeId { get; }
        public string VolumeId { get; }
        public string UserName { get; }
    }
}
