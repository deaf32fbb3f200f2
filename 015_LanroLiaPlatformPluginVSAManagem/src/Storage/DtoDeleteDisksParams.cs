/*
 * Lists the disk identities to delete; the sequence defaults to an empty array, so an unset
 * instance enumerates nothing.
 */
using System;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoDeleteDisksParams : DtoBase
    {
        public System.Collections.Generic.IEnumerable<DtoDiskIdentity> Disks { get; set; } = Array.Empty<DtoDiskIdentity>();
    }

}
