/*
 * Library models whose values equal the tape generation in their names, matching DtoVTLTapeType.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;

public enum DtoVTLLibraryType
{
    Unknown = 0,
    IBM_TS03584_LTO7 = 7,
    HP_MSL8096_LTO8 = 8
}
