/*
 * Reports synchronization progress: an estimated time in seconds, synchronized and
 * not-synchronized byte counts, a decimal percentage, the SyncStatus and an autosync-waiting flag.
 * SyncStatus names only UNKNOWN, which is -1.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSynchronizationState.
/// </summary>
[DataContract, Serializable]
public class SynchronizationState
{
    [DataMember(Name = "estimatedTimeSecond")]
    public int EstimatedTimeSecond { get; set; }

    [DataMember(Name = "synchronizedBytes")]
    public long SynchronizedBytes { get; set; }

    [DataMember(Name = "synchronizedPercents")]
    public decimal SynchronizedPercents { get; set; }

    [DataMember(Name = "notSynchronizedBytes")]
    public long NotSynchronizedBytes { get; set; }

    [DataMember(Name = "syncStatus")]
    public SyncStatus SyncStatus { get; set; }

    [DataMember(Name = "isWaitingAutosync")]
    public bool IsWaitingAutosync { get; set; }
}
