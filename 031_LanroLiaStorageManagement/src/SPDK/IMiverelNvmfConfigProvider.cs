/*
 * Declares asynchronous retrieval of a MiverelNvmfConfig model from the NvmfConfigBasedData
 * models.
 */
using LanroLia.Storage.Management.SPDK.NvmfConfigBasedData.Models;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface IMiverelNvmfConfigProvider
    {
        Task<MiverelNvmfConfig> GetMiverelNvmfConfigAsync();
    }
}
