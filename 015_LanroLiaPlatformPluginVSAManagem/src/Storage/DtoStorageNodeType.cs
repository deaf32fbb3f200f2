/*
 * Storage node kinds; both DefaultValue and the zero value name Unknown as the default.
 */
using System;
using System.ComponentModel;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[Serializable]
[DefaultValue(Unknown)]
public enum DtoStorageNodeType
{
    Unknown = 0,
    MiveRelStorage,
    MiveRelWitness
}
