/*
 * Turns an SshConfig into configurator calls in a fixed order: one service action, then grants,
 * then revocations, then a restart if SSH reads as Enabled. Each step logs before it runs. Any
 * exception from the configurator propagates and skips the remaining steps. Reads pass straight
 * through to the configurator.
 */
using NLog;
using LanroLia.Common.Log;

namespace SshManagement
{
    internal class SshManager : ISshManager
    {
        private ISshConfigurator _sshConfigurator;
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        internal SshManager(ISshConfigurator sshConfigurator)
        {
            _sshConfigurator = sshConfigurator;
        }

        public Task<SshSettings> GetSshSettingsAsync() =>
            _sshConfigurator.GetSshInfoAsync();

        public Task<HashSet<string>> GetSshAccessAllowedUsersAsync() =>
            _sshConfigurator.GetSshAccessAllowedUsersAsync();

        /// <summary>
        /// Runs the synchronous work on the thread pool; exceptions surface when the returned task
        /// is awaited.
        /// </summary>
        public Task ChangeSshSettingsAsync(SshConfig config) =>
            Task.Run(() => ChangeSshSettings(config));

        public void ChangeSshSettings(SshConfig config)
        {
            _logger.Info("SSH settings changing...");

            // Runs before the user changes, so the later restart check reads whatever state this
            // action leaves.
            if (config.StateAction.HasValue)
            {
                switch (config.StateAction.Value)
                {
                    case ServiceStateAction.Disable:
                        DisableSSH();
                        break;
                    case ServiceStateAction.Enable:
                        EnableSSH();
                        break;
                    case ServiceStateAction.Unmask:
                        UnmaskSSH();
                        break;
                    case ServiceStateAction.Start:
                        StartSSH();
                        break;
                    case ServiceStateAction.Restart:
                        RestartSSH();
                        break;
                    default:
                        // Reached only for values outside the declared members, such as an integer
                        // cast to ServiceStateAction.
                        throw new NotImplementedException($"Action for '{config.StateAction.Value}' not implemented.");
                }
            }

            var isSshConfigFilesChanged = false;
            // Any non-null list marks the files as changed, even an empty one. A default SshConfig
            // therefore still leads to a restart when SSH is Enabled; only two null lists skip it.
            if (config.AllowNewUsers != null)
            {
                foreach (var allowUser in config.AllowNewUsers)
                {
                    AllowConnectUserViaSSH(allowUser);
                }

                isSshConfigFilesChanged = true;
            }

            // Revocations run after grants, so a name in both lists ends with its file deleted and
            // is forbidden.
            if (config.ForbidUsers != null)
            {
                foreach (var forbidUser in config.ForbidUsers)
                {
                    ForbidConnectUserViaSsh(forbidUser);
                }

                isSshConfigFilesChanged = true;
            }

            if (isSshConfigFilesChanged)
            {
                RestartSshIfEnabled();
            }
        }

        private void RestartSshIfEnabled()
        {
            // Blocks on the async read. A failed state check yields Disabled, which skips the
            // restart.
            var sshSettings = GetSshSettingsAsync().GetAwaiter().GetResult();
            if (sshSettings?.State == ServiceState.Enabled)
            {
                RestartSSH();
            }
        }

        private void EnableSSH()
        {
            _logger.Info("Start enabling SSH.");
            _sshConfigurator.EnableSSH();
            _logger.Info("SSH enabled.");
        }

        private void DisableSSH()
        {
            _logger.Info("Start disabling SSH.");
            _sshConfigurator.DisableSSH();
            _logger.Info("SSH disabled.");
        }

        private void UnmaskSSH()
        {
            _logger.Info("Start unmasking SSH.");
            _sshConfigurator.UnmaskSSH();
            _logger.Info("SSH unmasked.");
        }

        private void StartSSH()
        {
            _logger.Info("Starting SSH.");
            _sshConfigurator.StartSSH();
            _logger.Info("SSH started.");
        }

        private void RestartSSH()
        {
            _logger.Info("Restarting SSH.");
            _sshConfigurator.RestartSSH();
            _logger.Info("SSH restarted.");
        }

        private void AllowConnectUserViaSSH(string username)
        {
            _logger.Info($"Allow user '{username}' to connect via SSH.");
            _sshConfigurator.AllowConnectUserSSH(username);
        }

        private void ForbidConnectUserViaSsh(string username)
        {
            _logger.Info($"Forbid user '{username}' to connect via SSH.");
            _sshConfigurator.ForbidConnectUserSHH(username);
        }
    }
}
