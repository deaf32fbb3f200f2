/*
 * Immutable processor figures; CurrentSpeed multiplies CPU count by MHz, so 4 CPUs at 2600 MHz
 * report 10400.
 */
namespace HardwareManagement
{
    public class ProcessorInfo
    {
        public readonly decimal CpuMhz;

        public readonly int CpuNumber;

        public ProcessorInfo(decimal cpuMhz, int cpuNumber) 
        { 
            CpuMhz = cpuMhz;
            CpuNumber = cpuNumber;
        }

        public decimal CurrentSpeed { get { return (decimal)CpuNumber * CpuMhz; } }
    }
}
