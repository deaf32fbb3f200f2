/*
 * Device states; Unknown is -1, so the zero default is Active, not Unknown.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoDeviceState
{
    Unknown = -1,
    
    Active = 0,
    
    NonActive,
    
    NotLicensed,
    
    Disabled,
    
    Closing,
}
