/*
 * Kinds of entity an alert refers to; missing-volume alerts use LUN.
 */
namespace LanroLia.Storage.Management.DTO;

public enum DtoAlertType
{
    Pool,
    LUN,
    License,
    NvmfTargetService,
    Appliance,
}
