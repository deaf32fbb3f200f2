/*
 * Message texts for client errors. The ones with {0} and {1} placeholders are format strings that
 * need one or two arguments, and their line breaks use the platform's newline.
 */
using System;

namespace Spdk.Client.Models;

public static class ClientMessage
{
    /// <summary>
    /// Used by SpdkClient's constructor when ClientSettings carries no executor.
    /// </summary>
    public static readonly string COMMANDEXECUTOR_IS_NULL =
        "CommandExecutor is null";

    public static readonly string COMMAND_IS_EMPTY =
        "Command is null or empty";

    public static readonly string COMMAND_DESCRIPTOR_NULL
        = "CommandDescriptor is null";

    public static readonly string SSH_CONNECTION_FAILED =
        "The connection to SSH server is failed";

    public static readonly string SSH_CONNECTION_ERROR =
        "Error occurred on connect to server, error_message: {0}";

    /// <summary>
    /// SpdkClient throws this when a script-running method is called before InitializeService has
    /// succeeded. It also throws it when InitializeService is called while already initialized.
    /// </summary>
    public static readonly string SERVICE_NOT_INITIALIZED = "Service not initialized";

    public static readonly string TRANSPORT_PROTOCOL_INIT_ERROR =
        "initialize_transport.sh is not initialized protocol." + Environment.NewLine + "Message: {0}";

    public static readonly string HA_CREATED_ERROR =
        "bdev_create_ha.sh is not create HA." + Environment.NewLine + "Message: {0}";

    public static readonly string BDEV_DELETE_DEVICE = "bdev_delete.sh" + " failed to delete device: {0}." +
                                                       Environment.NewLine + "Message: {1}";

    public static readonly string KILL_SERVICE_ERROR =
        "KillServiceIfRunning command error:" + Environment.NewLine + "{0}";
}
