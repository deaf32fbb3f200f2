/*
 * Pairs a node id with a lock descriptor, which defaults to a new empty descriptor instead of
 * null.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;

public class DtoLockIdentity : DtoBase
{
    public string NodeId { get; set; } = string.Empty;
    
    public DtoLockDescriptor Descriptor { get; set; } = new ();
}
