/*
 * Same members and values as DtoFileShareState, kept as a separate type for configuration.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoFileShareStateConfiguration
{
    Active=0,
    Creating,
    Missing,
    Incomplete,
    FailedToCreate,
    FailedToImport,
    Unmanaged,
}
