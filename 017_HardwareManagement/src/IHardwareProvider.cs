/*
 * Contract each platform provider fulfils: one call for memory figures, one for processor figures.
 */
namespace HardwareManagement
{
    internal interface IHardwareProvider
    {
        MemoryInfo GetMemory();

        ProcessorInfo GetProcessor();
    }
}
