/*
 * The single service action that ChangeSshSettings runs before any user access changes.
 */
namespace SshManagement
{
    public enum ServiceStateAction
    {
        Enable,

        Disable,

        Unmask,

        Start,

        Restart
    }
}
