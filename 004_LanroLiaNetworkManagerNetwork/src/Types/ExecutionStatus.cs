/*
 * The two outcomes an execution can report: completed or failed.
 */
namespace LanroLia.NetworkManager.Network.Types
{
    public enum ExecutionStatus
    {
        Completed,
        Failed
    }
}
