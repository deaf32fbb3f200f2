/*
 * Describes the layouts available for a given pool on a node, together with the target devices
 * they apply to; both start null.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoPoolAvailableConfiguration : DtoBase
    {
        public string NodeId { get; set; }

        public string PoolId { get; set; }

        public DtoTargetDevicesInfo TargetDevicesInfo { get; set; } = null;

        public IReadOnlyCollection<DtoAvailablePoolLayout> AvailablePoolLayouts { get; set; } = null;
    }
}
