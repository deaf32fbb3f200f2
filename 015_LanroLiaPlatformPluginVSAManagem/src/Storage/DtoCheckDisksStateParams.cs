/*
 * Request parameters that name the disks whose state is to be checked, one identity per disk.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public class DtoCheckDisksStateParams : DtoBase
{
    public IEnumerable<DtoDiskIdentity> Disks { get; set; } = null!;
}
