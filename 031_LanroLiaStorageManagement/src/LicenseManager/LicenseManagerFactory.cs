/*
 * Picks the license manager provider for the running OS: Linux gets one bound to the port given at
 * construction, Windows gets one without a port, and any other platform throws
 * NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;

namespace LanroLia.Storage.Management.LicenseManager {
    class LicenseManagerFactory {
        private int _port;

        public LicenseManagerFactory(int port) {
            _port = port;
        }

        public ILicenseManagerProvider Create() {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
                return new LicenseManagerProvider(_port);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
                return new WindowsLicenseManagerProvider();
            }
            else {
                throw new NotImplementedException();
            }
        }
    }
}
