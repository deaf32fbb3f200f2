/*
 * Picks one CPU core for a new FTL bdev. It reads the allowed cores from the SPDK settings and
 * expands that mask into core numbers. It then counts how many bdev_ftl_create entries in SPDK's
 * initial configuration already use each core, and takes the core with the lowest count. The
 * answer is a one-core bracketed mask such as "[2]". Any exception along the way is logged and
 * gives "[0]".
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.Log;
using Spdk.Client;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Selector of CPU cores for FTL processes
    /// </summary>
    internal class FtlMaskSelector : IFtlCoreMaskSelector
    {
        private ISpdkSettingsProvider _spdkSettingsProvider;
        private SpdkClient _spdkClient;
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public FtlMaskSelector(SpdkClient spdkClient, ISpdkSettingsProvider spdkSettingsProvider)
        {
            _spdkClient = spdkClient;
            _spdkSettingsProvider = spdkSettingsProvider;
        }

        /// <summary>
        /// Get CPU core where FTL creation will run on less loaded way
        /// 
        /// Example of FTL CPU core masks:
        /// 0,1,2,3
        /// 0-3
        /// 0-3,6
        /// </summary>
        /// <returns></returns>
        public string GetOptimalFtlCpuMask()
        {
            try
            {
                string ftlCpuMask = _spdkSettingsProvider.GetSettings().FtlCpuMask;
                List<int> ftlCpuMasks = GetAvailableCpuMasks(ftlCpuMask);
                List<FtlBDevCreationInfo> ftlCreationInfos = GetFtlCreationInfo();

                // Starts from the first allowed core, or 0 if the list is empty, in which case the
                // loop does nothing and "[0]" comes back.
                int mostFreeCoreNumber = ftlCpuMasks.FirstOrDefault();
                // int.MaxValue lets the first core checked always win the first comparison.
                int usedTimesCount = int.MaxValue;
                foreach (int cpuNumber in ftlCpuMasks)
                {
                    // Strict less-than keeps the earlier core on ties. Example: allowed "0-3",
                    // existing FTLs on [0] and [0,1] give counts 2, 1, 0, 0, so core 2 is chosen.
                    int currentUseCount = ftlCreationInfos.Count(p => p.AvailableCpuCores.Contains(cpuNumber));
                    if (currentUseCount < usedTimesCount)
                    {
                        mostFreeCoreNumber = cpuNumber;
                        usedTimesCount = currentUseCount;
                    }
                }
                
                return "[" + mostFreeCoreNumber.ToString() + "]";
            }
            catch (System.Exception ex)
            {
                _logger.Error("Get optimal FTL CPU mask error: " + ex.Message);
                _logger.Debug("Stack trace: " + ex.StackTrace);
            }

            // Reached only after an exception in the block above.
            return "[0]";
        }

        private List<int> GetAvailableCpuMasks(string ftlCpuMask)
        {
            // Outer brackets are stripped, then the string is split on commas and each part
            // trimmed: "[0-3, 6]" becomes "0-3" and "6".
            string[] masksStrings = ftlCpuMask.Trim('[', ']').Split(",").Select(p => p.Trim()).ToArray();

            List<int> result = new List<int>();
            
            foreach (string maskStr in masksStrings)
            {
                // A part without a dash yields one piece, so First and Last are equal and the
                // range holds one core. "0-3" gives start 0 and end 3.
                var split = maskStr.Split("-");

                string startNumberStr = split.First();
                string endNumberStr = split.Last();

                // A failed parse is only logged, and TryParse leaves the value at 0, so "x-3"
                // still adds cores 0 to 3.
                if (!int.TryParse(startNumberStr, out int startCpuNumber))
                {
                    _logger.Error("Parse FTL CPU mask value error. Value: " + startNumberStr);
                }
                if (!int.TryParse(endNumberStr, out int endCpuNumber))
                {
                    _logger.Error("Parse FTL CPU mask value error. Value: " + endNumberStr);
                }

                // An end below the start adds nothing, so "3-1" contributes no cores.
                for (int i = startCpuNumber; i <= endCpuNumber; i++)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        private List<FtlBDevCreationInfo> GetFtlCreationInfo()
        {
            var initialConfig = GetSpdkInitialConfig();
            // With no initial config, every core has a count of zero and the first allowed core
            // wins.
            if (initialConfig == null)
            {
                return new List<FtlBDevCreationInfo>();
            }
            // If there is no "bdev" subsystem this throws, and GetOptimalFtlCpuMask falls back to
            // "[0]".
            var bdevConfig = initialConfig.Subsystems.FirstOrDefault(p => p.Name == "bdev").Config;

            // Each FTL's core mask goes through the same parser, so its cores compare as numbers
            // with the allowed list.
            return bdevConfig.Where(p => p.Method == "bdev_ftl_create").Select(p => new FtlBDevCreationInfo()
            {
                FtlName = p.Params.Name,
                AvailableCpuCores = GetAvailableCpuMasks(p.Params.CoreMask)
            }).ToList();
        }

        private SpdkInitialConfig GetSpdkInitialConfig()
        {
            return _spdkClient.GetSpdkInitialConfig();
        }
    }
}
