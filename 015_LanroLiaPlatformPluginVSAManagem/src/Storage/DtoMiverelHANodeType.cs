/*
 * Node roles as single bits, from Sync at 1 to SIS at 16, so roles can be OR-ed together; Unknown
 * is zero.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoMiverelHaNodeType
{
    Unknown = 0,
    Sync = 1,
    Async = Sync<<1,
    Heartbeat = Async<<1,
    Witness = Heartbeat<<1,
    SIS = Witness<<1,
}
