/*
 * Journal kinds used for sync; Ram is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoSynchronizationJournalType
{
    Ram = 0,
    DiskFailure = 1,
    DiskContinuous = 2,
}
