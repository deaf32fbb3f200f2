/*
 * Holds one plugin UI session's id, endpoint and console session uid, each starting as an empty
 * string.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;

public class PluginUISession
{
    public string sessionID { get; set; } = "";

    public string endpoint { get; set; } = "";

    public string consoleSessionUid { get; set; } = "";
}
