/*
 * Tape generations valued by their number, with LTO1 at 1; Unknown is -1, so zero names no member.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoVTLTapeType
{
    Unknown = -1,
    LTO1 = 1,
    LTO2 = 2,
    LTO3 = 3,
    LTO4 = 4,
    LTO5 = 5,
    LTO6 = 6,
    LTO7 = 7,
    LTO8 = 8
}
