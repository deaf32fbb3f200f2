/*
 * Read-only string properties for the appliance's service version, OS description and product
 * version.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ApplianceInfoHelper
{
    internal interface IApplianceInfoProvider
    {
        string MiveRelHealthServiceVersion { get; }
        string OsDescription { get; }
        string ProductVersion { get; }
    }
}
