using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Disks to wipe, each named by node id and disk name.
    /// </summary>
    public class DtoWipeDisksParams : DtoBase
    {
        public IEnumerable<DtoDiskIdentity> Disks { get; set; } = new List<DtoDiskIdentity>();
    }
}
