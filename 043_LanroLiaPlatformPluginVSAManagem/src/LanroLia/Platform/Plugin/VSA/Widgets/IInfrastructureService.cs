/*
 * Gives widgets the appliances of the storage library and this host's hardware.
 * InfrastructureService passes appliance reads through to the wrapped provider on each access.
 */
using System.Collections.Generic;
using HardwareManagement;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using Hardware = HardwareManagement.HardwareManagement;

namespace LanroLia.Platform.Plugin.VSA.Widgets
{
    /// <summary>
    /// What the widgets read: the storage appliances and the hardware of this host.
    /// </summary>
    public interface IInfrastructureService : IApplianceProvider
    {
        HardwareInfo GetHardwareInfo();
    }

    internal class InfrastructureService : IInfrastructureService
    {
        private readonly IApplianceProvider _applianceProvider;

        public InfrastructureService(IApplianceProvider applianceProvider)
        {
            _applianceProvider = applianceProvider;
        }

        public IReadOnlyDictionary<string, IStorageAppliance> StorageAppliances => _applianceProvider.StorageAppliances;

        public IStorageAppliance LocalStorageAppliance => _applianceProvider.LocalStorageAppliance;

        public HardwareInfo GetHardwareInfo()
        {
            // Refresh runs before every read, so each call re-reads the hardware through the one
            // shared HardwareManagement instance used by all callers.
            Hardware.Instance.Refresh();
            return Hardware.Instance.Hardware;
        }
    }
}
