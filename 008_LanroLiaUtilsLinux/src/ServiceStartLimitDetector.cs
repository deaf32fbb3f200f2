/*
 * Tells whether systemd refused a unit for starting too often by running systemctl show for four
 * properties and parsing its key=value output. IsStartLimitHit fills a details object and compares
 * its Result with two accepted values. ThrowIfStartLimitHit builds on that check to raise
 * ServiceStartLimitHitException. A failed query yields empty details, which never count as a hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Utils.Linux;

public static class ServiceStartLimitDetector
{
    /// <summary>
    /// A Result equal to either constant, ignoring case, counts as a hit.
    /// </summary>
    private const string StartLimitHitResult = "start-limit-hit";
    private const string StartLimitHitResultLegacy = "start-limit";

    private static readonly TimeSpan QueryTimeout = TimeSpan.FromSeconds(20);

    private static readonly string[] StartCommands = { "start", "restart" };

    public static bool IsStartCommand(string command)
    {
        // Null is rejected before the lookup, and matching ignores case, so "Restart" counts as a
        // start command.
        return command != null && StartCommands.Contains(command, StringComparer.OrdinalIgnoreCase);
    }

    public static bool IsStartLimitHit(string idService, out ServiceStartLimitDetails details)
    {
        details = GetDetails(idService);

        return details.Result.Equals(StartLimitHitResult, StringComparison.OrdinalIgnoreCase)
               || details.Result.Equals(StartLimitHitResultLegacy, StringComparison.OrdinalIgnoreCase);
    }

    public static void ThrowIfStartLimitHit(string idService, string command, Exception innerException = null)
    {
        if (!IsStartLimitHit(idService, out var details))
        {
            return;
        }

        throw new ServiceStartLimitHitException(idService, command, details, innerException);
    }

    private static ServiceStartLimitDetails GetDetails(string idService)
    {
        var details = new ServiceStartLimitDetails();
        var shellCommand = ShellHelper.ExecuteCommand(
            "systemctl",
            QueryTimeout,
            false,
            false,
            "--property=Result",
            "--property=NRestarts",
            "--property=StartLimitBurst",
            "--property=StartLimitIntervalUSec",
            "show",
            idService);

        // On a nonzero exit every field stays empty, so IsStartLimitHit returns false.
        if (shellCommand.ExitCode != 0)
        {
            return details;
        }

        // Each line is split at its first '=' only, so a value that contains '=' stays whole, and
        // lines without '=' are dropped.
        var properties = shellCommand.Output
            .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(line => line.Split(new[] { '=' }, 2))
            .Where(pair => pair.Length == 2)
            .ToDictionary(pair => pair[0], pair => pair[1], StringComparer.Ordinal);

        details.Result = GetProperty(properties, "Result");
        details.NRestarts = GetProperty(properties, "NRestarts");
        details.StartLimitBurst = GetProperty(properties, "StartLimitBurst");
        details.StartLimitInterval = FormatUSec(GetProperty(properties, "StartLimitIntervalUSec"));

        return details;
    }

    private static string GetProperty(Dictionary<string, string> properties, string name)
    {
        return properties.TryGetValue(name, out var value) ? value : string.Empty;
    }

    private static string FormatUSec(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        value = value.Trim();
        // Text that is not a whole number is returned as given, after trimming.
        if (!long.TryParse(value, out var microseconds))
        {
            return value;
        }

        // Microseconds are converted to milliseconds, so 10000000 gives 10000 ms, which TimeSpan
        // formats as 00:00:10.
        return TimeSpan.FromMilliseconds(microseconds / 1000.0).ToString();
    }
}
