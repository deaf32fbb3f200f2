/*
 * Ways to clear storage; None is zero, so an unset method reads as None.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoClearMethod
{
    None = 0,
    Unmap = 1,
    WriteZeroes = 2,
}
