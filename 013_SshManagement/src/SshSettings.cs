/*
 * Snapshot of the SSH service state and the deduplicated allowed user names.
 */
namespace SshManagement
{
    public class SshSettings
    {
        public ServiceState State { get; set; }

        public HashSet<string> AllowedUsers { get; set; } = new HashSet<string>();
    }
}
