/*
 * Power actions; Off is zero, so an unset action means Off.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoPowerAction
{
    Off         = 0,
    Reset       = 1 // Reboot VM
}
