/*
 * Applies SSH changes on Linux. Service actions go to OsServices, and user access goes through
 * bash commands. Granting access writes a one-line AllowUsers file per user under the config
 * folder, and revoking access deletes that file. Listing greps every AllowUsers line in the
 * folder. Read failures are logged and become empty or Disabled results instead of exceptions.
 */
using NLog;
using LanroLia.Common.Log;
using LanroLia.Utils.Linux;

namespace SshManagement
{
    internal class LinuxSshConfigurator : ISshConfigurator
    {
        /// <summary>
        /// {0} is the user name, already checked by GetUserConfigPath, so one user maps to exactly
        /// one file. The path is relative to the SSH config folder.
        /// </summary>
        const string SshUserConfigPathTemplete = "sshd_config.d/sshd_config_for_{0}.conf";
        internal const string DefaultSshConfigFolder = "/etc/ssh";
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly string _sshConfigFolder;

        internal LinuxSshConfigurator(string sshConfigFolder = DefaultSshConfigFolder)
        {
            // A null or empty folder falls back to DefaultSshConfigFolder, so every built path and
            // the grep have a base folder.
            _sshConfigFolder = string.IsNullOrEmpty(sshConfigFolder) ? DefaultSshConfigFolder : sshConfigFolder;
        }

        public void DisableSSH() =>
            OsServices.DisableSSH();

        public void EnableSSH() =>
            OsServices.EnableSSH();

        public async Task<SshSettings> GetSshInfoAsync() =>
            new SshSettings
            {
                State = GetServiceState(),
                AllowedUsers = await GetSshAccessAllowedUsersAsync()
            };

        public void RestartSSH() =>
            OsServices.RestartSSH();

        public void StartSSH() =>
            OsServices.StartSSH();

        public void UnmaskSSH() =>
            OsServices.UnmaskSSH();

        /// <summary>
        /// The &gt; redirect overwrites the file, so granting the same user twice still leaves one
        /// line. Interpolation runs left to right, so an invalid name throws in GetUserConfigPath
        /// before any command runs.
        /// </summary>
        public void AllowConnectUserSSH(string username) =>
            BashToShellAdapter.ExecuteBashCommand($"echo {QuoteForShell($"AllowUsers {username}")} > {QuoteForShell(GetUserConfigPath(username))}");

        /// <summary>
        /// Deletes only this user's file. An AllowUsers line for the same name in another file
        /// under the folder stays and is still listed.
        /// </summary>
        public void ForbidConnectUserSHH(string username) =>
            BashToShellAdapter.ExecuteBashCommand($"rm {QuoteForShell(GetUserConfigPath(username))}");

        /// <summary>
        /// Rejecting '/' stops the name from adding path segments, and rejecting whitespace keeps
        /// the echoed AllowUsers line to one name.
        /// </summary>
        private string GetUserConfigPath(string username)
        {
            if (string.IsNullOrEmpty(username)
                || username.Any(c => c == '/' || char.IsControl(c) || char.IsWhiteSpace(c)))
            {
                throw new ArgumentException($"Invalid user name '{username}'.", nameof(username));
            }

            // Example: alice with /etc/ssh gives
            // /etc/ssh/sshd_config.d/sshd_config_for_alice.conf.
            return Path.Combine(_sshConfigFolder, string.Format(SshUserConfigPathTemplete, username));
        }

        /// <summary>
        /// Example: the lines 'AllowUsers alice' and 'AllowUsers bob alice' become 'alice bob alice
        /// ', which splits into alice, bob, alice and a trailing empty string. The Where drops the
        /// empty string, and the set keeps alice once.
        /// </summary>
        public async Task<HashSet<string>> GetSshAccessAllowedUsersAsync() =>
            (await GetAllowedUsersAsync())
            .GroupBy(p => p)
            .Select(p => p.FirstOrDefault())
            .Where(p => !string.IsNullOrEmpty(p))
            .ToHashSet();

        private async Task<string[]> GetAllowedUsersAsync()
        {
            // Every AllowUsers line under the SSH config folder counts, not just per-user files;
            // names are joined with spaces so one Split recovers them all.
            var getAllowedUsersCommand = $"grep -rh -G 'AllowUsers .*' {QuoteForShell(_sshConfigFolder)}/* | cut -d' ' -f2- | tr '\\n' ' '";
            try
            {
                var result = await BashToShellAdapter.ExecuteBashCommandAsync(getAllowedUsersCommand);
                var users = result.Result;
                // Any stderr output counts as a failure here and gives the same empty result as a
                // folder with no AllowUsers lines.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    _logger.Error($"Get allowed ssh users error: {result.ErrorMessage}.");
                    return Array.Empty<string>();
                }

                return string.IsNullOrEmpty(users) ? Array.Empty<string>() : users.Split(" ");
            }
            catch (Exception ex)
            {
                _logger.Error($"Get allowed ssh users error: {ex.Message}.");
                _logger.Debug($"Stack trace: {ex.StackTrace}");
                return Array.Empty<string>();
            }
        }

        private ServiceState GetServiceState()
        {
            // Starting from Disabled means a failed IsSshEnabled check reports Disabled after it
            // is logged.
            var serviceState = ServiceState.Disabled;
            try
            {
                serviceState = !OsServices.IsSshEnabled()
                    ? ServiceState.Disabled
                    : ServiceState.Enabled;
            }
            catch (Exception ex)
            {
                _logger.Error($"Get SSH service state error: '{ex.Message}'");
            }

            return serviceState;
        }

        /// <summary>
        /// Single quotes stop all shell expansion. Each embedded quote becomes '\'' (close, escaped
        /// quote, reopen), so O'x becomes 'O'\''x'. Null becomes ''.
        /// </summary>
        private static string QuoteForShell(string value) =>
            "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
    }
}
