/*
 * Lists the disk identities to check; Disks starts as an empty list rather than null.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoCheckDisksStateParams : DtoBase
    {
        public IEnumerable<DtoDiskIdentity> Disks { get; set; } = new List<DtoDiskIdentity>();
    }
}
