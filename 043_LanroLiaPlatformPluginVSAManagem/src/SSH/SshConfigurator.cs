/*
 * Turns per-user SSH requests into ISshManager setting changes. Each public user operation builds
 * a fresh command context that carries user metadata, writes an event-log entry where needed, and
 * sends a single-purpose SshConfig (allow list, forbid list or service state action) to the
 * manager. Manager failures are logged and rethrown as OperationException, with a start-limit hit
 * mapped to its own localized message. Enabling access also creates the user's home directory,
 * after the allow step. Queries for settings and allowed users pass straight through to the
 * manager.
 */
using LanroLia.Common.DTO.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Common.Task;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using SshManagement;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.SSH
{
    /// <summary>
    ///     Configures SSH settings
    /// </summary>
    internal class SshConfigurator : ISshConfigurator
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private ISshManager _sshManager;

        /// <summary>
        ///     Constructs <see cref="SshConfigurator" /> instance with specified dependencies
        /// </summary>
        /// <param name="sshManager">SSH manager</param>
        public SshConfigurator(ISshManager sshManager)
        {
            _sshManager = sshManager;
        }

        /// <summary>
        ///     Restarts, enables and starts the SSH service.
        /// </summary>
        public async Task StartSsh()
        {
            // Each SshConfig carries only one state action, so the three steps are three awaited
            // calls run in strict order: restart, then enable, then start. A throw from any step
            // skips the steps after it.
            await _sshManager.ChangeSshSettingsAsync(new SshConfig { StateAction = ServiceStateAction.Restart });
            await _sshManager.ChangeSshSettingsAsync(new SshConfig{ StateAction = ServiceStateAction.Enable });
            await _sshManager.ChangeSshSettingsAsync(new SshConfig { StateAction = ServiceStateAction.Start });
        }

        /// <inheritdoc/>
        public async Task EnableSshAccessAsync(IUserIdentity user)
        {
            // The context is built once and shared by both steps, so their entries carry the same
            // user metadata.
            var cmdContext = CreateCommandContext(user);

            await EnableSshAccessAsync(user, cmdContext);
            // This runs only after the allow step returns; if that step throws OperationException,
            // the home directory is not created. A home-directory failure comes back as a result
            // value rather than an exception, so this method still completes.
            CreateUserHomeDirectory(user.Name, cmdContext);
        }

        /// <inheritdoc/>
        public async Task AllowConnectUserSshAsync(IUserIdentity user)
        {
            var cmdContext = CreateCommandContext(user);

            await AllowConnectUserSSHAsync(user.Name, cmdContext);
        }

        /// <inheritdoc/>
        public async Task DisableSshAccessAsync(IUserIdentity user)
        {
            var cmdContext = CreateCommandContext(user);

            await DisableSshAccessAsync(user.Name, cmdContext);
        }

        /// <inheritdoc/>
        public async Task UpdateUserNameInSshConfigAsync(IUserIdentity user, string userOldName)
        {
            try
            {
                // The old name is forbidden first and the new name allowed second, in two separate
                // calls; if the first call throws, the second never runs.
                await _sshManager.ChangeSshSettingsAsync(new SshConfig { ForbidUsers = new[] { userOldName } });

                await _sshManager.ChangeSshSettingsAsync(new SshConfig { AllowNewUsers = new[] { user.Name } });
            }
            catch (ServiceStartLimitHitException ex)
            {
                // Only the start-limit case is wrapped here; any other exception from either call
                // reaches the caller unchanged.
                throw new OperationException(LocalizationResources.Error.ERR_MSG_SSH_START_LIMIT_HIT_ERROR, ex);
            }
        }

        /// <inheritdoc/>
        public async Task<bool> HasSshAccessAsync(string username)
        {
            var allowedUsers = await _sshManager.GetSshAccessAllowedUsersAsync();

            _logger.Debug("SSH allowed users: " + StringUtil.JoinFilter(", ", allowedUsers));

            // This is an exact membership test on the returned set; for example, a set
            // {"admin","ops"} gives true for "ops" but false for "Ops", unless the set was built
            // with a case-insensitive comparer.
            return allowedUsers.Contains(username);
        }

        /// <inheritdoc/>
        public Task<SshSettings> GetSshSettingsAsync()
        {
            return _sshManager.GetSshSettingsAsync();
        }

        /// <inheritdoc/>
        public Task<HashSet<string>> GetSshAccessAllowedUsersAsync()
        {
            return _sshManager.GetSshAccessAllowedUsersAsync();
        }

        /// <summary>
        /// Logs before and after the allow step; reaching the second log means the allow step
        /// returned without throwing.
        /// </summary>
        private async Task EnableSshAccessAsync(IUserIdentity user, ICommandContext commandContext)
        {
            _logger.Info($"Enable SSH access in system for user '{user.Name}'.");

            var result = await AllowConnectUserSSHAsync(user.Name, commandContext);

            _logger.Info($"Enable SSH access in system for user '{user.Name}' completed: {result.Successfully}");
        }

        /// <summary>
        /// The event-log entry is written before the SSH settings change, so it exists even when
        /// the change then fails. The start-limit catch must stay ahead of the general one, because
        /// C# rejects a catch-all placed before a more specific catch.
        /// </summary>
        private async Task<DtoOperationResult> AllowConnectUserSSHAsync( string username, ICommandContext cmdContext)
        {
            _logger.Info($"Allow '{username}' to connect via SSH.");

            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.AllowConnectUserViaSSH, cmdContext.Metadata, ELogEventSeverity.Info,
                                                             String.Format(Info.ALLOW_CONNECT_VIA_SSH, username));
            try
            {
                await _sshManager.ChangeSshSettingsAsync(new SshConfig { AllowNewUsers = new[] { username } });
            }
            catch (ServiceStartLimitHitException ex)
            {
                _logger.Error($"Error of the allow user to connect via SSH. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                throw new OperationException(LocalizationResources.Error.ERR_MSG_SSH_START_LIMIT_HIT_ERROR, ex);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the allow user to connect via SSH. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                // Any other failure becomes an OperationException whose message names the user.
                throw new OperationException(string.Format(Error.ERR_MSG_ALLOW_CONNECT_USER_SSH_ERROR, username));
            }

            return DtoOperationResult.Completed();
        }

        /// <summary>
        /// Mirrors the allow path using ForbidUsers: the event-log entry comes first, then the
        /// settings change. Start-limit hits and other errors both become OperationException, which
        /// keeps the original exception as its inner exception.
        /// </summary>
        private async Task DisableSshAccessAsync(string username, ICommandContext commandContext)
        {
            _logger.Info($"Forbid '{username}' to connect via SSH.");

            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.ForbidConnectUserViaSSH, commandContext.Metadata, ELogEventSeverity.Info,
                                                             String.Format(Info.FORBID_CONNECT_VIA_SSH, username));
            try
            {
                await _sshManager.ChangeSshSettingsAsync(new SshConfig { ForbidUsers = new[] { username } });
            }
            catch (ServiceStartLimitHitException ex)
            {
                _logger.Error($"Error of the forbid user to connect via SSH. Message: {ex.Message}");

                throw new OperationException(LocalizationResources.Error.ERR_MSG_SSH_START_LIMIT_HIT_ERROR, ex);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the forbid user to connect via SSH. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                throw new OperationException(string.Format(Error.ERR_MSG_FORBID_CONNECT_USER_SSH_ERROR, username), ex);
            }
        }

        #region -  SSH administrative  -

        /// <summary>
        /// Catches every exception from the OS call and turns it into a failed DtoOperationResult
        /// that carries the user-facing message and the raw exception text, so callers see a
        /// failure only through the return value.
        /// </summary>
        private DtoOperationResult CreateUserHomeDirectory(string username, ICommandContext commandContext)
        {
            _logger.Info($"Creating user home directory for '{username}'.");

            try
            {
                OsServices.AddHomeDirectory(username);
            }
            catch (Exception ex)
            {
                _logger.Error($"Create user home directory error. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_CREATE_USER_HOME_DIR_ERROR, username), ex.Message, consoleLaunched: true,
                                              localize: true);
            }

            _logger.Info($"Creating user home directory for '{username}' completed.");

            return DtoOperationResult.Completed();
        }


        /// <summary>
        /// Each call gets a new context with its own cancellation source, an empty progress sink,
        /// and metadata that tags the entity as the given user by name.
        /// </summary>
        private ICommandContext CreateCommandContext(IUserIdentity user)
        {
            var cancellationSource = new System.Threading.CancellationTokenSource();
            var metadata = PlatformPluginCommandMetadata.CreateMetadata(
                new Dictionary<string, string>
                {
                    ["entity_type_info"] = "user",
                    ["entity_name"] = user.Name,
                    ["type_info"] = "user"
                }, true);

            return new CommandContext(cancellationSource.Token, new Progress<ITaskProgress>(), metadata);
        }
        #endregion -  SSH administrative  -
    }
}
