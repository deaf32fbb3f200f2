/*
 * Lifecycle states of a file share; Active is zero and therefore the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public enum DtoFileShareState
{
    Active=0,
    Creating,
    Missing,
    Incomplete,
    FailedToCreate,
    FailedToImport,
    Unmanaged,
}
