/*
 * Pool clear methods, numbered the same as DtoClearMethod.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoPoolClearMethod
{
    None = 0,
    Unmap = 1,
    WriteZeroes = 2,
}
