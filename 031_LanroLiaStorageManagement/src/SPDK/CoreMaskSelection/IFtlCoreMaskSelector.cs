/*
 * Declares one asynchronous method that yields a CPU mask as a string.
 */
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK.CoreMaskSelection
{
    interface IFtlCoreMaskSelector
    {
        Task<string> GetOptimalCpuMaskAsync();
    }
}
