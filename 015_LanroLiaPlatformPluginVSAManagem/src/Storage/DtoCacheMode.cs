/*
 * Cache modes by short code; NONE is zero, so an unset mode reads as NONE.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoCacheMode
{
    NONE = 0,
    WB = 1,
    WT = 2,
}
