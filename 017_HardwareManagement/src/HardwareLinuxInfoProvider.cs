/*
 * Gathers Linux memory and processor figures by running free -b and lscpu in a shell and parsing
 * their text. A parse failure is logged twice, as an error with the message and as debug with the
 * stack trace. The result is still returned, with any field that was not parsed left at zero.
 */
using NLog;
using LanroLia.Utils.Linux;
using System;
using System.Linq;

namespace HardwareManagement
{
    internal class HardwareLinuxInfoProvider : IHardwareProvider
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public MemoryInfo GetMemory()
        {
            // Index 1 is the row after the header, and its first field is the label, so in Mem:
            // 8000 5000 900 the total, used and free sit at indexes 1, 2 and 3.
            var memInfo = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("free -b").Split(Environment.NewLine)[1];
            var values = memInfo.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            var meminfo = new MemoryInfo();
            try
            {
                meminfo.Total = decimal.Parse(values[1]);
                meminfo.Used = decimal.Parse(values[2]);
                meminfo.Free = decimal.Parse(values[3]);
            }
            catch(Exception ex)
            {
                _logger.Error("GetMemory failed : " + ex.Message);
                _logger.Debug("GetMemory failed : " + ex.StackTrace);
            }
            return meminfo;
        }

        public ProcessorInfo GetProcessor()
        {
            decimal cpuMhz = default;
            int cpuNumber = default;
            // The core count is read first: an lscpu without a "CPU MHz" line leaves only the speed at zero.
            try
            {
                cpuNumber = int.Parse(GetLscpuValue("CPU(s)"));
                cpuMhz = decimal.Parse(GetLscpuValue("CPU MHz"));
            }
            catch (Exception ex)
            {
                _logger.Error("GetProcessor failed : " + ex.Message);
                _logger.Debug("GetProcessor failed : " + ex.StackTrace);
            }

            return new ProcessorInfo(cpuMhz, cpuNumber);
        }

        private string GetLscpuValue(string paramName)
        {
            // Each single quote becomes '\'' so the name stays one single-quoted shell word; an
            // output line such as CPU(s): 8 yields the text after its last colon, trimmed to 8.
            var quotedName = (paramName ?? string.Empty).Replace("'", "'\\''");
            return BashToShellAdapter.ExecuteBashCommandWithRedirectOutput($"lscpu | grep '^{quotedName}'").Split(":").Last().Trim();
        }
    }
}
