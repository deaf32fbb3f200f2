/*
 * Identifies a physical disk by node id plus disk name; ToString renders NodeId n1 and Name sda as
 * {NodeId: n1, Name: sda }.
 */
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoPhysicalDiskIdentity : IOverrideToString
    {
        public string NodeId { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return $"{{NodeId: {NodeId}, Name: {Name} }}";
        }
    }
}
