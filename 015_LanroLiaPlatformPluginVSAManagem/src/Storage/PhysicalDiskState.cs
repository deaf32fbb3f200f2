/*
 * Physical disk states with fixed values from Online at zero to Reserved at six.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum PhysicalDiskState
{
    Online = 0,
    Ready = 1,
    Failed = 2,
    Offline = 3,
    Missing = 4,
    RWProtecrted = 5,
    Reserved = 6
}
