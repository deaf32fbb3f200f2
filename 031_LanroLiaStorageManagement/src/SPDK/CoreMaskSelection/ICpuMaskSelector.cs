using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK.CoreMaskSelection
{
    /// <summary>
    /// Returns a single core number despite the interface name.
    /// </summary>
    internal interface ICpuMaskSelector
    {
        /// <summary>
        /// Вернуть оптимальный Cpu.
        /// </summary>
        Task<int> GetOptimalCpuCoreAsync();
    }
}
