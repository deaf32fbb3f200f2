/*
 * Adds the kind of connection validation to run to the per-node HA network configuration.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    public class DtoHaNetworksValidationConfig : DtoHaNetworksConfig
    {
        public DtoConnectionValidationType ValidationType { get; set; }
    }
}
