/*
 * Volume kinds; Standard is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoVolumeType
{
    Standard = 0,
    BackupRepository,
    Raw,
    StandardLegacyV1
}
