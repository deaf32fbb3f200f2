using System.Security.Cryptography;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement
{
    /// <summary>
    /// InterfaceProvider constants.
    /// </summary>
    public class InterfaceProviderConstants
    {
        /// <summary>
        /// InterfaceProvider stub param name.
        /// </summary>
        public const string InterfaceProviderStubParameter = "InterfaceProviderStub";
    }
}
