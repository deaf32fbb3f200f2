/*
 * Failover strategies; Heartbeat is zero and therefore the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoFailoverStrategyType
{
    Heartbeat = 0,
    NodeMajority
}
