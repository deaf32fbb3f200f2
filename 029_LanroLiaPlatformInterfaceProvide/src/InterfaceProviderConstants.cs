/*
 * Holds the parameter name whose presence in platform parameters makes PlatformServices.IsStubMode
 * true.
 */
namespace LanroLia.Platform.InterfaceProvider.LicenseManager
{
    /// <summary>
    /// Contains common constants.
    /// </summary>
    public class InterfaceProviderConstants
    {
        public const string InterfaceProviderStubParameter = "InterfaceProviderStub";
    }
}
