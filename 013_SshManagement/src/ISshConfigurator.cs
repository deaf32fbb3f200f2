/*
 * Low-level SSH operations that SshManager drives: changing the service state, granting or
 * revoking one user's access, and reading the current state and allowed users.
 */
namespace SshManagement
{
    internal interface ISshConfigurator
    {
        Task<SshSettings> GetSshInfoAsync();

        void UnmaskSSH();

        void StartSSH();

        void RestartSSH();

        void EnableSSH();

        void DisableSSH();

        void AllowConnectUserSSH(string username);

        void ForbidConnectUserSHH(string username);

        Task<HashSet<string>> GetSshAccessAllowedUsersAsync();
    }
}
