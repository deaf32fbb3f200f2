/*
 * Failover kinds, like DtoFailoverStrategyType but with Unknown added last, at two.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoMiverelFailoverType
{
    Heartbeat = 0,
    NodeMajority,
    Unknown
}
