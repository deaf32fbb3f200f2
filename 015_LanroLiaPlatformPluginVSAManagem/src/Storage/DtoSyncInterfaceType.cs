/*
 * Sync interface kinds with fixed values; UNKNOWN is three, not zero, so an unset kind reads as
 * SYNC.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[Serializable]
public enum DtoSyncInterfaceType
{
    SYNC = 0,
    HEARTBEAT = 1,
    ISCSI = 2,
    UNKNOWN = 3,
}
