/*
 * Sync states; UNKNOWN is -1, so the zero default is SYNCHRONIZING.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoSyncStatus
{
    UNKNOWN = -1, // Some internal error
    SYNCHRONIZING = 0,
    NOT_SYNCHRONIZED = 1,
    SYNCHRONIZED = 2,
    ONLINE = 3,
    NOT_APPLICABLE = 4,
}
