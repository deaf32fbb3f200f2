/*
 * Pairs the source and target adapter configurations compared during validation, each an HA
 * adapter config extended with the node id it belongs to.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    public class DtoValidationAdaptersDescription
    {
        /// <summary>
        /// Both sides are fixed at construction and cannot be replaced afterward.
        /// </summary>
        public DtoValidationAdaptersDescription(DtoNodeHaNetworkConfig sourceNetwork, DtoNodeHaNetworkConfig targetNetwork)
        {
            SourceNetwork = sourceNetwork;
            TargetNetwork = targetNetwork;
        }

        public DtoNodeHaNetworkConfig SourceNetwork { get; }

        public DtoNodeHaNetworkConfig TargetNetwork { get; }
    }

    public class DtoNodeHaNetworkConfig : DtoHaNetworkConfig
    {
        public string NodeId { get; set; } = string.Empty;
    }
}
