/*
 * Names the LUN creation stages, declared in order from BDevAio through the HA steps to Listener.
 */
namespace LanroLia.Storage.Management.SPDK
{
    internal enum LunCreationStage
    {
        BDevAio,
        Subsystem,
        HaHeader,
        HaDevice,
        AppendHaNode,
        SetHeartbeatPolicy,
        Listener
    }
}
