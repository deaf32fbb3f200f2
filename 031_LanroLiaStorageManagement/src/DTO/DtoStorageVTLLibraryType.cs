/*
 * Library types with explicit values seven and eight, alongside Unknown at zero.
 */
namespace LanroLia.Storage.Management.DTO;

public enum DtoStorageVTLLibraryType
{
    Unknown = 0,

    IBM_TS03584_LTO7 = 7,

    HP_MSL8096_LTO8 = 8
}
