/*
 * Service run states numbered from UNKNOWN at zero to NOTFOUND at five.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;

public enum DtoSystemServiceStatus
{
    UNKNOWN,
    ONLINE,
    OFFLINE,
    STARTING,
    DYING,
    NOTFOUND
}
