namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
/// <summary>
/// MiveRel kinds are 0 and 1; Spdk kinds are 2 and 3.
/// </summary>
public enum DtoVirtualVolumeType
{
    MiveRelImageFile = 0,
    MiveRelHa,
    
    SpdkNvmf,
    SpdkNvmfHa
}
