/*
 * Supplies hardware figures off Linux by returning the same fixed memory byte counts, 2600 MHz and
 * one CPU on every call, without querying the machine.
 */
namespace HardwareManagement
{
    internal class HardwareWinInfoProvider : IHardwareProvider
    {
        public MemoryInfo GetMemory()
        {
            return new MemoryInfo()
            {
                Free = 929030144,
                Total = 8348450816,
                Used = 5309153280
            };
        }

        public ProcessorInfo GetProcessor()
        {
            decimal mhz = 2600;
            int number = 1; 
            return new ProcessorInfo(mhz, number);
        }
    }
}
