/*
 * Reacts to a username change by moving the user's SSH configuration from the old name to the new
 * one. Access is checked under the old name, and the SSH configurator is asked to update its entry
 * only when that check returns true; otherwise the change is only logged.
 */
using System.Threading.Tasks;
using global::UserManagement.DTO;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.SSH;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    internal class UserChangeHandler : IUserChangeHandler
    {
        private ISshConfigurator _sshConfigurator;

        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public UserChangeHandler(ISshConfigurator sshConfigurator)
        {
            _sshConfigurator = sshConfigurator;
        }

        public async Task HandleChangeUsernameAsync(IUserIdentity user, string oldName, string newPassword)
        {
            _logger.Debug($"Start handle username change. [Username: {user.Name}, UserId: {user.Id}, OldName: {oldName}]");

            // Checked under the old name, which is the one this handler asks the configurator to
            // replace; no update is attempted when it reports no access.
            if (await HasSshAccessAsync(oldName))
            {
                _logger.Debug($"Handling username change: user has SSH access. [Username: {user.Name}, UserId: {user.Id}, OldName: {oldName}]");

                await ReconfigureSshAccessAsync(user, oldName);
            }
        }

        private async Task ReconfigureSshAccessAsync(IUserIdentity user, string userOldName)
        {
            _logger.Debug($"Regonfigure SSH access for user '{user.Name}'.");

            await _sshConfigurator.UpdateUserNameInSshConfigAsync(user, userOldName);

            _logger.Debug($"Regonfigure SSH access for user '{user.Name}' are completed.");
        }

        private Task<bool> HasSshAccessAsync(string userOldName)
        {
            return _sshConfigurator.HasSshAccessAsync(userOldName);
        }
    }
}
