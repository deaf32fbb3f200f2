/*
 * Storage node kinds; both the DefaultValue attribute and the zero value point at Unknown.
 */
using System.ComponentModel;

namespace LanroLia.Storage.Management.DTO;

[Serializable]
[DefaultValue(Unknown)]
public enum DtoStorageNodeType
{
    Unknown = 0,
    MiveRelStorage = 1,
    MiveRelWitness = 2
}
