/*
 * Declares a parameterless Create that produces an ISpdkNvmfManagement.
 */
namespace LanroLia.Storage.Management.SPDK.SpdkFactory
{
    interface ISpdkNvmfManagementFactory
    {
        ISpdkNvmfManagement Create();
    }
}
