/*
 * Reservation kinds; UpdateAction, at zero, is the only one and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public enum DtoFileShareReservationType
{
    UpdateAction = 0,
}
