/*
 * How host access is set; None is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public enum DtoHostsAccessMode
{
    None = 0,
    AllHosts,
    SpecifiedHosts,
}
