namespace LanroLia.Storage.Management.HostComponent.Types
{
    public class AddSpareDiskToMdParams
    {
    }

    public class AddSpareDiskToZfsParams
    {
    }

    public class DeleteHardwarePoolParams
    {
    }

    public class GenerateOpenCASNameParamsProcess
    {
    }
}
