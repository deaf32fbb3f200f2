/*
 * General states; Online is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoStateType
{
    Online = 0,
    Offline,
    Maintenance,
    NotLicensed,
    Active,
    Creating,
    Missing
}
