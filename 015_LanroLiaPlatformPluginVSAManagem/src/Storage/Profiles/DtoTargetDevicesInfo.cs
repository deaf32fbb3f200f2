/*
 * Target devices for a pool: a slot number, a media type and the disks; slot and disks start null.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoTargetDevicesInfo
    {
        public string SlotNumber { get; set; } = null;

        public MediaType MediaType { get; set; }

        public IReadOnlyCollection<DtoPhysicalDisk> Disks { get; set; } = null;
    }
}
