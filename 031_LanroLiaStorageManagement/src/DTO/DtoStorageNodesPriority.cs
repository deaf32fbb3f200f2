/*
 * Pairs a storage node id with a priority and a path.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class DtoStorageNodesPriority
    {
        public string NodeId { get; set; }
        public int Priority { get; set; }
        public string Path { get; set; }
    }
}
