/*
 * Session protocols; ISCSI, at zero, is the only member.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoSessionProtocol
{
    ISCSI = 0
}
