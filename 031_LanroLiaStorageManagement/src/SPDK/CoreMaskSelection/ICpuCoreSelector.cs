using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK.CoreMaskSelection
{
    /// <summary>
    /// Returns a single core number.
    /// </summary>
    internal interface ICpuCoreSelector
    {
        /// <summary>
        /// Вернуть оптимальный Cpu.
        /// </summary>
        Task<int> GetOptimalCpuCoreAsync();
    }
}
