/*
 * Describes one shell command for an executor; the client fills in only Command.
 */
namespace Spdk.Client.CommandExecutor;

public class CommandDescriptor
{
    public string Command { get; set; }
    public string SudoPassword { get; set; }
    public bool ElevantPriveleges { get; set; }
}
