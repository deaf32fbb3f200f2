using System;
using System.Collections.Generic;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;

namespace Spdk.Client.Interfaces
{
    /// <summary>
    /// Provides capabilities for managing NVMe-oF service, by communicating with the linux machine.
    /// </summary>
    public interface INVMFTargetClient
    {
        /// <summary>
        /// This method is necessary to initialize the service transport protocol. 
        /// This call is necessary before the client construct the service, 
        /// otherwise this step will not be performed.
        /// </summary>
        public void InitializeTransport(TransportTypeEnum type);

        /// <summary>
        /// Construct the service with the specified file path,
        /// the constructed service implements NVMf interface according to the specified protocol.
        /// </summary>
        public void InitializeService(ServiceInitParams initParams);

        /// <summary>
        /// This method creates a virtual block device named null, which only return zeros.
        /// </summary>
        public BDev CreateNullBDevDevice(CreateBDevParams bDevParams);

        /// <summary>
        /// This method creates a virtual block device named malloc that
        /// only return zeros or random data read.
        /// </summary>
        public BDev CreateMallocBDevDevice(CreateBDevParams bDevParams);

        /// <summary>
        /// Creates an HA block device from the given parameters and returns its description.
        /// </summary>
        public HABDev CreateHA(CreateHAParams haParams);

        /// <summary>
        /// Receives detailed information about a virtual block device.
        /// </summary>
        public IEnumerable<BDev> GetBDevs(Func<BDev, bool> filter);

        /// <summary>
        /// Returns HA device info.
        /// </summary>
        public HABDev GetHAInfo(string deviceName);

        /// <summary>
        /// Delete block device.
        /// </summary>
        public void DeleteBDev(string bDevName);

        /// <summary>
        /// Save configuration and clear service.
        /// </summary>
        public void SaveConfig(string configPath);

        /// <summary>
        /// Load configuration and construct service.
        /// </summary>
        public void LoadConfig(string configPath);
    }
}
