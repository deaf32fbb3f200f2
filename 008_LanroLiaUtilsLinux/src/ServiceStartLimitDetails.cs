/*
 * Holds systemd unit properties as raw strings, each defaulting to empty so that missing values
 * format cleanly in ToString and in messages built from them.
 */
namespace LanroLia.Utils.Linux;

public class ServiceStartLimitDetails
{
    public string Result { get; set; } = string.Empty;

    public string NRestarts { get; set; } = string.Empty;

    public string StartLimitBurst { get; set; } = string.Empty;

    public string StartLimitInterval { get; set; } = string.Empty;

    public override string ToString()
    {
        return $"{nameof(Result)}: {Result}, {nameof(NRestarts)}: {NRestarts}, {nameof(StartLimitBurst)}: {StartLimitBurst}, {nameof(StartLimitInterval)}: {StartLimitInterval}";
    }
}
