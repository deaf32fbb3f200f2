/*
 * Two internal contracts: one chooses an FTL CPU mask string, and the other reads or changes
 * SpdkSettings.
 */
namespace LanroLia.Storage.Management.SPDK
{
    internal interface IFtlCoreMaskSelector
    {
        string GetOptimalFtlCpuMask();
    }
    internal interface ISpdkSettingsProvider
    {
        SpdkSettings GetSettings();
        SpdkSettings ChangeSettings(SpdkSettings settings);
    }
}
