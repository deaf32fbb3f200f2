/*
 * Protocols an HA validation can use; ISCSI is zero and the default.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;

public enum DtoHaValidateProtocol
{
    ISCSI = 0,
    NVFM
}
