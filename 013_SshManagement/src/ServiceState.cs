/*
 * SSH service state; a failed check reads as Disabled.
 */
namespace SshManagement
{
    public enum ServiceState
    {
        Enabled,
        Disabled
    }
}
