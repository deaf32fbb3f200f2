/*
 * Categories an alert can belong to; Pool is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoAlertType
{
    Pool = 0,
    LUN,
    License,
    NvmfTargetService,
    Appliance
}
