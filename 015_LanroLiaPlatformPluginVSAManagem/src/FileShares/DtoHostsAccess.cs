/*
 * Which hosts may reach a share: a mode plus a host list, which starts null.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoHostsAccess : DtoBase
{
    public DtoHostsAccessMode Mode { get; set; }
    public IEnumerable<string> Hosts { get; set; }
}
