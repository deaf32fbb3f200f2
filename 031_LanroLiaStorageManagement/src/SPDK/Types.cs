/*
 * Defines failover and channel types; the zero default of FailoverType is Heartbeat, not Unknown.
 */
namespace LanroLia.Storage.Management.SPDK
{
    enum FailoverType
    {
        Heartbeat,
        NodeMajority,
        Unknown
    }
    enum ChannelType
    {
        Sync,
        Heartbeat
    }
}
