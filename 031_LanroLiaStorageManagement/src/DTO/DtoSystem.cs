/*
 * Enumerations for a system service's run status and its autostart state; Unknown comes first in
 * each, so it has value 0 and is the default.
 */
namespace LanroLia.Storage.Management.DTO
{
    #region Enums

    public enum DtoSystemServiceStatus
    {
        Unknown,
        Running,
        Stopped,
        Stopping,
        Starting,
        Restarting,
        Misconfigured
    }

    public enum DtoSystemAutostartState
    {
        Unknown,
        Enabled,
        Disabled,
        Static,
        Masked,
        Indirect,
        Generated
    }

    #endregion
}
