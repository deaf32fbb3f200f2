/*
 * Picks the CPU core on which a new device should be placed. It derives the usable cores from the
 * SPDK settings' CpuMask minus PollingCpuMask. It then fetches the cores already hosting devices
 * through an injected async delegate and returns the usable core hosting the fewest devices. Any
 * exception along the way is logged and core 0 is returned.
 */
using NLog;
using LanroLia.Common.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Storage.Management.SPDK.SettingsManagement;

namespace LanroLia.Storage.Management.SPDK.CoreMaskSelection
{
    internal class MiverelCoreMaskSelector : ICpuCoreSelector
    {
        private const int DefaultCpuCore = 0;

        private SettingsManagement.ISpdkSettingsProvider _spdkSettingsProvider;

        private Func<Task<IEnumerable<DeviceCpuCoreInfo>>> _deviceCoreInfoGetterAsync;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public MiverelCoreMaskSelector(SettingsManagement.ISpdkSettingsProvider spdkSettingsProvider,
            Func<Task<IEnumerable<DeviceCpuCoreInfo>>> deviceCoreInfoGetterAsync)
        {
            _spdkSettingsProvider = spdkSettingsProvider;
            _deviceCoreInfoGetterAsync = deviceCoreInfoGetterAsync;
        }

        public async Task<int> GetOptimalCpuCoreAsync()
        {
            try
            {
                // Вычислить доступные ядра для SPDK.
                var availableCpuMask = GetAvailableCpuMask();

                // An empty usable set yields DefaultCpuCore and skips the device lookup.
                if (!availableCpuMask.Any())
                {
                    _logger.Warn($"Return default CPU core: '{DefaultCpuCore}'. Not found available CPU core.");
                    return DefaultCpuCore;
                }


                // Получить ядра, на которых уже созданы device'ы.
                var deviceCoresInfo = (await GetDevicesCoreInfoAsync()).ToList();
                // With no devices placed yet, the first usable core in mask order is chosen.
                if (!deviceCoresInfo.Any())
                {
                    return availableCpuMask.First();
                }

                // Выбрать ядро, где меньше device'ов, чтобы распределить их равномерно.
                var optimalCpuCore = availableCpuMask.First();
                var minimumUsedCores = int.MaxValue;
                foreach (var cpuNumber in availableCpuMask)
                {
                    var deviceCoresIsUsed = deviceCoresInfo.Count(p => p.CoreNumber == cpuNumber);

                    // Strict comparison keeps the earliest core on ties. Example: usable cores
                    // [2,3] with devices on cores 2, 2 and 3 give counts 2 and 1, so core 3 is
                    // returned. Devices on cores outside the usable set are never counted.
                    if (deviceCoresIsUsed < minimumUsedCores)
                    {
                        optimalCpuCore = cpuNumber;
                        minimumUsedCores = deviceCoresIsUsed;
                    }
                }
                return optimalCpuCore;
            }
            catch (Exception exception)
            {
                _logger.Error("Get optimal FTL CPU mask error: " + exception.Message);
                _logger.Debug("Stack trace: " + exception.StackTrace);

                return 0;
            }
        }

        private List<int> GetAvailableCpuMask()
        {
            // Доступные ядра = CpuMask - PollingCpuMask.

            var settings = _spdkSettingsProvider.GetSettingsAsync().GetAwaiter().GetResult();
            string pmdCpuMask = settings.CpuMask;

            // Вычислить доступные ядра для SPDK.
            var cpuList = SpdkConfigHelper.ParseCpuMasks(pmdCpuMask);

            // Вычислить ядра доступные для polling.
            string pollingCpuMask = settings.PollingCpuMask;
            // If this list differs from cpuList in content or order, its cores are removed from
            // cpuList. For example, [0,1,2,3] minus [0,1] leaves [2,3].
            var pollingCoreList = SpdkConfigHelper.ParseCpuMasks(pollingCpuMask);

            // Если polling не использует все доступные ядра, то можно использовать равномерное распределение device'ов по ним.
            if (!cpuList.SequenceEqual(pollingCoreList))
                return ExcludePollingMaskFromCpu(cpuList, pollingCoreList).ToList();

            // Reached only when both parsed lists match element by element, so every CpuMask core
            // stays usable. Example: both masks parsing to [0,1] returns [0,1].
            return cpuList;
        }

        private IEnumerable<int> ExcludePollingMaskFromCpu(IEnumerable<int> cpuMask, IEnumerable<int> pollingMask)
        {
            // Except also drops duplicate entries and keeps the first-seen order of the remaining
            // cores.
            return cpuMask.Except(pollingMask);
        }

        /// <summary>
        /// Вернуть Cpu ядра, на которых создан(и) Device(s).
        /// </summary>
        private Task<IEnumerable<DeviceCpuCoreInfo>> GetDevicesCoreInfoAsync()
        {
            return _deviceCoreInfoGetterAsync.Invoke();
        }

        internal class DeviceCpuCoreInfo
        {
            public DeviceCpuCoreInfo(int deviceId, int coreNumber)
            {
                DeviceId = deviceId;
                CoreNumber = coreNumber;
            }

            public int DeviceId { get; }
            public int CoreNumber { get; }
        }
    }
}
