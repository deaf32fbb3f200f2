/*
 * Lists synchronization states; UNKNOWN is -1, so the zero default is SYNCHRONIZING.
 */
namespace LanroLia.Storage.Management.SPDK
{
    enum SyncStatus
    {
        UNKNOWN = -1,
        SYNCHRONIZING = 0,
        NOT_SYNCHRONIZED = 1,
        SYNCHRONIZED = 2,
        ONLINE = 3,
        NOT_APPLICABLE = 4
    }
}
