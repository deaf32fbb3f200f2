/*
 * Describes one pool profile for a node: its id and type, target devices, available layouts, a
 * suggested layout, and whether it is disabled or suggested.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoPoolProfileAvailability : DtoBase
    {
        public string ProfileId { get; set; }

        public DtoPoolProfileType ProfileType { get; set; }

        public DtoTargetDevicesInfo TargetDevicesInfo { get; set; } = null;

        public IReadOnlyCollection<DtoAvailablePoolLayout> AvailablePoolLayouts { get; set; } = null;

        /// <summary>
        /// Object members start null and both flags start false, so an unset profile reads as
        /// enabled and not suggested.
        /// </summary>
        public DtoSuggestedPoolLayout SuggestedPoolLayout { get; set; } = null;

        public bool Disabled { get; set; } = false;
        public bool Suggested { get; set; } = false;
        public string NodeId { get; set; }
    }
}
