/*
 * Describes a distributed lock: its source key, optional lifetime in seconds, and holder node.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;

public class DtoLockDescriptor
{
    public string SourceKey { get; set; } = string.Empty;
    
    public long? LockLifeTimeSec { get; set; }
    
    public string LockHolderNodeId { get; set; } = string.Empty;
}
