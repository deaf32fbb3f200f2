/*
 * Pings an address with the system ping through bash and returns transmitted, received and average
 * round-trip figures. Every SystemPing overload builds a ping argument string, Options supplies
 * the count, interval, timeout and adapter flags, and Run executes the command and parses the
 * summary and rtt lines; output without the summary line throws.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using LanroLia.Utils.Linux;

namespace LanroLia.Storage.Management.NetworkManagement.HA.Ping
{
    /// <summary>
    /// Runs the system 'ping' and reads its summary ("N packets transmitted, M received",
    /// "rtt min/avg/max/mdev = a/b/c/d ms").
    /// </summary>
    public class Ping : IPing
    {
        /// <summary>IPv4 and ICMP headers: a packet of mtu bytes carries mtu - 28 bytes of data.</summary>
        private const int IcmpHeadersSize = 28;

        private static readonly Regex Summary = new Regex(@"(\d+) packets transmitted, (\d+) (?:packets )?received");
        private static readonly Regex Roundtrip = new Regex(@"= [\d.]+/([\d.]+)/");

        public PingStatistics SystemPing(string targetIp, int requestNumber)
        {
            return Run($"-c {requestNumber} {targetIp}");
        }

        public PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse, int mtu)
        {
            // -M do forbids fragmentation and the payload is the MTU less the headers, so mtu 1500
            // sends -s 1472 and only gets replies if the whole path carries 1500-byte packets.
            return Run($"{Options(sourceAdapterName, requestNumber, intervalBetweenEachPacket, timeoutForResponse)} -M do -s {mtu - IcmpHeadersSize} {targetIp}");
        }

        public PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse)
        {
            return Run($"{Options(sourceAdapterName, requestNumber, intervalBetweenEachPacket, timeoutForResponse)} {targetIp}");
        }

        private static string Options(string sourceAdapterName, int requestNumber, TimeSpan interval, TimeSpan timeout)
        {
            // Invariant culture writes the interval as "0.2" rather than "0,2"; -W takes whole
            // seconds and at least 1, so a 0.3 s timeout becomes 1 and a 0 s timeout also becomes
            // 1.
            var options = string.Format(CultureInfo.InvariantCulture, "-c {0} -i {1} -W {2}",
                requestNumber, interval.TotalSeconds, Math.Max(1, (int)Math.Ceiling(timeout.TotalSeconds)));
            return string.IsNullOrEmpty(sourceAdapterName) ? options : $"{options} -I {sourceAdapterName}";
        }

        private static PingStatistics Run(string arguments)
        {
            var output = BashToShellAdapter.ExecuteBashCommandErrorCheck("ping " + arguments, out _, out var error);
            var summary = Summary.Match(output ?? string.Empty);
            if (!summary.Success)
                throw new InvalidOperationException($"Unexpected ping output for 'ping {arguments}': {output} {error}");

            // The rtt line's second field, the average, is captured; that line can be missing, for
            // example when no reply arrived, and then 0 is reported.
            var roundtrip = Roundtrip.Match(output);
            return new PingStatistics
            {
                Transmitted = int.Parse(summary.Groups[1].Value),
                Received = int.Parse(summary.Groups[2].Value),
                AvgRoundtripTimeMs = roundtrip.Success ? double.Parse(roundtrip.Groups[1].Value, CultureInfo.InvariantCulture) : 0
            };
        }
    }
}
