namespace LanroLia.Storage.Management.DTO
{
    public class CreationPoolsParams
    {
    }

    public class ExtendedCreationPoolParams : CreationPoolParams
    {
    }

    public class ExtendedEditingPoolParams : EditingPoolParams
    {
    }

    public class DtoGetVolumesInfo
    {
    }

    public class CreateStorageVolumesParams
    {
    }
}
