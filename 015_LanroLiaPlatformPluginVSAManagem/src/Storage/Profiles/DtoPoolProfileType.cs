/*
 * Pool profile presets, numbered implicitly from BetterRedundancy at zero to CSAL at seven.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

public enum DtoPoolProfileType
{
    BetterRedundancy = 0, // Reliability
    HighCapacity, // Flexibility
    Performance, // Scalability
    Manual,
    CylenoHardenedRepository,
    HardwareRAID,
    SingleDisk,
    CSAL
}
