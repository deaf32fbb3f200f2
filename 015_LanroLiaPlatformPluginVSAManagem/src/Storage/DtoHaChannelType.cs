/*
 * HA channel kinds; Sync is zero, so an unset channel reads as Sync.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoHaChannelType
{
    Sync,
    Heartbeat
}
