namespace SshManagement
{
    /// <summary>
    /// Restart is not offered; it happens only after user file changes.
    /// </summary>
    public enum ServiceStateAction
    {
        Enable,

        Disable,

        Unmask,

        Start
    }
}
