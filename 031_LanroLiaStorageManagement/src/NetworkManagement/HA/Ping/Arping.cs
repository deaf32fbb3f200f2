/*
 * Checks whether another host already holds an IPv4 address by running arping in duplicate address
 * detection mode through bash and turning its summary lines into an IpDuplicateStatistic.
 * DetectDuplicate builds the command, runs it, then parses the Received and Sent counts from the
 * output.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using LanroLia.Utils.Linux;

namespace LanroLia.Storage.Management.NetworkManagement.HA.Ping
{
    /// <summary>
    /// Runs 'arping' in duplicate address detection mode (-D): no host may answer, so each
    /// response ("Received N response(s)") is counted as an extra packet.
    /// </summary>
    public class Arping : IDuplicateDetector
    {
        private static readonly Regex Sent = new Regex(@"Sent (\d+) probe");
        private static readonly Regex Received = new Regex(@"Received (\d+) response");

        public IpDuplicateStatistic DetectDuplicate(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse)
        {
            // arping -w takes whole seconds, so the probe span plus the reply timeout is rounded
            // up; 3 probes 1 s apart with a 2 s timeout give ceil(3 + 2) = 5.
            var deadline = (int)Math.Ceiling((intervalBetweenEachPacket.TotalSeconds * requestNumber) + timeoutForResponse.TotalSeconds);
            var command = string.Format(CultureInfo.InvariantCulture, "arping -D -c {0} -w {1}", requestNumber, deadline);
            if (!string.IsNullOrEmpty(sourceAdapterName))
                command += $" -I {sourceAdapterName}";
            command += $" {targetIp}";

            var output = BashToShellAdapter.ExecuteBashCommandErrorCheck(command, out _, out var error) ?? string.Empty;
            var received = Received.Match(output);
            // A missing Received line means arping failed or printed something else; the exception
            // carries the command, its output and its error text.
            if (!received.Success)
                throw new InvalidOperationException($"Unexpected arping output for '{command}': {output} {error}");

            var sent = Sent.Match(output);
            var replies = int.Parse(received.Groups[1].Value);
            return new IpDuplicateStatistic
            {
                Transmitted = sent.Success ? int.Parse(sent.Groups[1].Value) : requestNumber,
                Received = replies,
                ExtraPacketsCount = replies
            };
        }
    }
}
