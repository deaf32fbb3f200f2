namespace LanroLia.Storage.Management.DTO.VTL
{
    public class DtoAddVTLTapeParams
    {
    }

    public class DtoCreateVTLDeviceParams
    {
    }

    public class DtoDeleteVTLDeviceParams
    {
    }

    public class DtoStorageWriteProtectTapeParams
    {
    }

    public class DtoStorageMoveVTLTapeParams
    {
    }

    public class DtoStorageDeleteVtlTapesParams
    {
    }
}
