/*
 * Empty marker interface for SPDK NVMe-oF management objects.
 */
namespace LanroLia.Storage.Management.SPDK.SpdkFactory
{
    public interface ISpdkNvmfManagement
    {
    }
}
