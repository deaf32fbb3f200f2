/*
 * Volume states; Unmounted is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoVolumeState
{
    Unmounted = 0,
    Mounted,
    Claimed,
    Unclaimed,
    Reserved,
}
