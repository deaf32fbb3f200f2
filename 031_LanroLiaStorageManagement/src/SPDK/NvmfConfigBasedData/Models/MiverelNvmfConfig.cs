/*
 * Empty model type in the NVMe-oF config data namespace.
 */
namespace LanroLia.Storage.Management.SPDK.NvmfConfigBasedData.Models
{
    public class MiverelNvmfConfig
    {
    }
}
