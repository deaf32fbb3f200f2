/*
 * Carries the unit id, the refused command and the queried details of a start-limit refusal, and
 * turns them into a message that tells the operator how to recover.
 */
using System;

namespace LanroLia.Utils.Linux;

public class ServiceStartLimitHitException : Exception
{
    public string ServiceId { get; }

    public string Command { get; }

    public ServiceStartLimitDetails Details { get; }

    public ServiceStartLimitHitException(
        string serviceId,
        string command,
        ServiceStartLimitDetails details,
        Exception innerException = null) : base(
        BuildMessage(serviceId, command, details),
        innerException)
    {
        ServiceId = serviceId;
        Command = command;
        Details = details;
    }

    private static string BuildMessage(string serviceId, string command, ServiceStartLimitDetails details)
    {
        // The limit clause appears only when both burst and interval are known, for example "
        // (limit is 5 starts per 00:00:10)".
        var limit = !string.IsNullOrEmpty(details.StartLimitBurst) && !string.IsNullOrEmpty(details.StartLimitInterval)
            ? $" (limit is {details.StartLimitBurst} starts per {details.StartLimitInterval})"
            : string.Empty;

        var restarts = !string.IsNullOrEmpty(details.NRestarts)
            ? " Restarts counted by systemd: " + details.NRestarts + "."
            : string.Empty;

        // The unit id is placed inside both suggested commands, so they can be run exactly as
        // shown.
        return $"Command '{command}' for the '{serviceId}' service was refused by systemd: " +
               $"the service has been started too often{limit}.{restarts} " +
               $"Run 'systemctl reset-failed {serviceId}' before starting it again, " +
               $"and check 'journalctl -xeu {serviceId}' for the underlying start failure.";
    }
}
