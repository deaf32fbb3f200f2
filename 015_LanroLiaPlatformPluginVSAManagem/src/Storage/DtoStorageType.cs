/*
 * Storage backends; Hardware is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoStorageType
{
    Hardware = 0,
    MD,
    ZFS,
    HardwareLegacyV1,
    MDLegacyV1,
    CSAL
}
