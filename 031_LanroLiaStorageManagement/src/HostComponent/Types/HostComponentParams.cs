/*
 * Parameter objects for the host component: the pool name and disk for adding a spare to an md or
 * ZFS pool, and the controller virtual disk id to delete.
 */
namespace LanroLia.Storage.Management.HostComponent.Types
{
    public class AddSpareDiskToMdParams
    {
        public string PoolName { get; set; }
        public string Disk { get; set; }
    }

    public class AddSpareDiskToZfsParams
    {
        public string PoolName { get; set; }
        public string Disk { get; set; }
    }

    public class DeleteHardwarePoolParams
    {
        public string VirtualDisk { get; set; }
    }

    public class GenerateOpenCASNameParamsProcess
    {
    }
}
