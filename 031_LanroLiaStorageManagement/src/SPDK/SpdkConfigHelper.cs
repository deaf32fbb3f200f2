using System.Globalization;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Helpers for the values of the SPDK target's configuration.
    /// </summary>
    internal static class SpdkConfigHelper
    {
        /// <summary>
        /// Core numbers of a CPU mask, in ascending order: either a hexadecimal bit mask ("0x3" gives
        /// 0,1) or a core list with ranges ("[0-2,6]" gives 0,1,2,6). An empty mask gives no cores.
        /// </summary>
        public static List<int> ParseCpuMasks(string cpuMask)
        {
            var cores = new SortedSet<int>();
            string mask = (cpuMask ?? string.Empty).Trim().Trim('"', '[', ']').Trim();
            if (mask.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                var bits = System.Numerics.BigInteger.Parse("0" + mask.Substring(2), NumberStyles.HexNumber);
                for (int core = 0; !bits.IsZero; core++, bits >>= 1)
                {
                    if (!bits.IsEven)
                        cores.Add(core);
                }
                return cores.ToList();
            }

            foreach (string part in mask.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] range = part.Split('-');
                int first = int.Parse(range.First());
                int last = int.Parse(range.Last());
                for (int core = first; core <= last; core++)
                    cores.Add(core);
            }
            return cores.ToList();
        }
    }
}
