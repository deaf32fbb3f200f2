/*
 * Gives callers read access to the hardware snapshot; Refresh is not part of it.
 */
namespace HardwareManagement
{
    public interface IHardwareManagement
    {
        HardwareInfo Hardware { get; }
    }
}
