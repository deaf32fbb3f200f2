/*
 * Combines SpdkSettings validation with the inherited ValidateCpuCores check.
 */
namespace LanroLia.Storage.Management.SPDK
{
    interface ISpkdSettingsValidator : ISpdkCpuCoresValidator
    {
        void Validate(SpdkSettings settings);
    }
}
