using System.Collections.Generic;
using System.Threading.Tasks;
using SshManagement;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.SSH
{
    /// <summary>
    /// SSH access of the plugin's users.
    /// </summary>
    internal interface ISshConfigurator
    {
        Task StartSsh();

        Task EnableSshAccessAsync(IUserIdentity user);

        Task AllowConnectUserSshAsync(IUserIdentity user);

        Task DisableSshAccessAsync(IUserIdentity user);

        Task UpdateUserNameInSshConfigAsync(IUserIdentity user, string userOldName);

        /// <summary>
        /// Takes the user name alone, unlike the members that take the identity.
        /// </summary>
        Task<bool> HasSshAccessAsync(string username);

        Task<SshSettings> GetSshSettingsAsync();

        /// <summary>
        /// A set, so each allowed user appears once.
        /// </summary>
        Task<HashSet<string>> GetSshAccessAllowedUsersAsync();
    }
}
