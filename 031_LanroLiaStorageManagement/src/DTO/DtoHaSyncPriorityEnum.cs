/*
 * Sync priority choices numbered zero to four, with Unknown at zero.
 */
namespace LanroLia.Storage.Management.DTO;

public enum DtoHaSyncPriorityEnum
{
    Unknown = 0,
    Balanced = 1,
    FasterSynchronization = 2,
    FasterClientProcessing = 3,
    Witness = 4
};
