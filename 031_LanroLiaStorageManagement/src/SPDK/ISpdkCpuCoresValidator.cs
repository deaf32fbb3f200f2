/*
 * Declares validation of a CPU core list, with MinCpuCores fixed at 3 as an interface constant.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.SPDK
{
    interface ISpdkCpuCoresValidator
    {
        public const int MinCpuCores = 3;
        void ValidateCpuCores(IEnumerable<int> cpuCores);
    }
}
