/*
 * Public contract for reading SSH state and allowed users, and for applying an SshConfig change.
 */
namespace SshManagement
{
    public interface ISshManager
    {
        Task<SshSettings> GetSshSettingsAsync();

        Task<HashSet<string>> GetSshAccessAllowedUsersAsync();

        void ChangeSshSettings(SshConfig config);

        Task ChangeSshSettingsAsync(SshConfig config);
    }
}
