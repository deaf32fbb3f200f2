/*
 * Access levels as plain numbers. ReadWrite, at 3, equals Read|Write, but Full, at 5, also equals
 * Read|Configure, so bit tests mislead.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;

public enum DtoAccessType
{
    None = 0,
    Read = 1,
    Write = 2,
    ReadWrite = 3,
    Configure = 4,
    Full = 5,
    All = 6,
}
