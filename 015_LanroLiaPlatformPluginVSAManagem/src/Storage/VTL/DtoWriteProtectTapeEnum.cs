/*
 * Tape write-protection switch; Off is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;

public enum DtoWriteProtectTapeEnum
{
    Off = 0,
    On = 1
}
