/*
 * HA sync priorities with fixed values; Unknown is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoHaSyncPriorityEnum
{
    Unknown = 0,
    Balanced = 1,
    FasterSynchronization = 2,
    FasterClientProcessing = 3,
    Witness = 4
}
