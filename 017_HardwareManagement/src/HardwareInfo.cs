/*
 * Pairs one memory reading with one processor reading as a single snapshot exposed through
 * read-only properties.
 */
namespace HardwareManagement
{
    public class HardwareInfo
    {
        public MemoryInfo Memory { get; }
        public ProcessorInfo Processor { get; }

        public HardwareInfo(MemoryInfo memory, ProcessorInfo processor)
        {
            Memory = memory;
            Processor = processor;
        }
    }
}
