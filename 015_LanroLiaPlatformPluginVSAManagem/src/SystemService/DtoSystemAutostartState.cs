/*
 * Service autostart states with fixed values; Unknown is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;

public enum DtoSystemAutostartState
{
    Unknown = 0,
    Enabled = 1,
    Disabled = 2,
    Static = 3,
    Masked = 4,
    Indirect = 5,
    Generated = 6,
}
