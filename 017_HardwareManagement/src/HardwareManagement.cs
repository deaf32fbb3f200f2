/*
 * Holds one hardware snapshot and picks a provider once, in the constructor: Linux gets the
 * shell-based provider and every other OS gets the Windows one.
 */
using LanroLia.Utils;
using System.Runtime.InteropServices;

namespace HardwareManagement
{
    public class HardwareManagement : Singleton<HardwareManagement>, IHardwareManagement
    {
        private IHardwareProvider _hardwareProvider;

        public HardwareInfo Hardware { get; private set; }

        private HardwareManagement()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                _hardwareProvider = new HardwareLinuxInfoProvider();
            }
            else
            {
                _hardwareProvider = new HardwareWinInfoProvider();
            }

            // The snapshot is filled during construction, so Hardware is set before any caller can
            // read it.
            Hardware = GetHardwareInfo();
        }

        public void Refresh()
        {
            // Assigns a new HardwareInfo instead of changing the old one, so a caller holding an
            // earlier Hardware reference keeps its earlier figures.
            Hardware = GetHardwareInfo();
        }

        private HardwareInfo GetHardwareInfo() 
        {
            MemoryInfo memory = _hardwareProvider.GetMemory();
            ProcessorInfo processor = _hardwareProvider.GetProcessor();
            return new HardwareInfo(memory, processor);
        }
    }
}
