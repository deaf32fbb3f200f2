using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Register parameters DTO for new virtual volume
    /// </summary>
    public class DtoVirtualVolumeRegisterParams
    {
        /// <summary>
        /// Volume name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Volume target
        /// </summary>
        public string Target { get; set; } = string.Empty;

        /// <summary>
        /// Home node id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Synced partner nodes
        /// </summary>
        public List<DtoVirtualVolumePartnerInfo> Partners = new List<DtoVirtualVolumePartnerInfo>();
    }

    /// <summary>
    /// Partnership info for HA (synced) virtual volumes
    /// </summary>
    public class DtoVirtualVolumePartnerInfo
    {
        /// <summary>
        /// Partner IP
        /// </summary>
        public string Ip { get; set; } = string.Empty;

        /// <summary>
        /// Partner target
        /// </summary>
        public string Target { get; set; } = string.Empty;

        /// <summary>
        /// Partner id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;
    }
}
