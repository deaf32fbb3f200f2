/*
 * Volume availability; Unknown is zero and therefore the default, though it is declared last.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoVirtualVolumeAvailabilityState
{
    Available = 1,
    Unavailable = 2,
    Unknown = 0
}
