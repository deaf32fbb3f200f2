/*
 * Network health of a node in three levels; Ok is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO;

public enum NodeNetworkStatusDto
{
    Ok,
    Warning,
    Critical
}
