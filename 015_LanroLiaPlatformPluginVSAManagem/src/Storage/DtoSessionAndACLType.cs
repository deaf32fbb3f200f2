/*
 * Session and ACL kinds: Initiator is zero and ACL is one.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoSessionAndACLType
{
    Initiator = 0,
    ACL = 1
}
