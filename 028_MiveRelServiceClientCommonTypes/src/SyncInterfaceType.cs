namespace MiveRel.Service.Client.Common.Types
{
    /// <summary>
    /// Kind of a node interface used by a virtual disk. The order follows DtoSyncInterfaceType,
    /// which the plugin casts to by number.
    /// </summary>
    public enum SyncInterfaceType
    {
        FullSync = 0,
        Heartbeat = 1,
        ISCSI = 2
    }
}
