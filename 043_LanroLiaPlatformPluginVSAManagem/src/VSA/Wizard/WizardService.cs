/*
 * Runs the first-time setup wizard for the appliance and can reset its users, both gated by a
 * persisted flag read through the settings provider. A run validates the admin login data, then in
 * order applies the time zone, creates or updates the admin user with the GlobalAdministrator
 * role, sets the hostname, clears the flag, runs two shell scripts from a Scripts folder beside
 * the assembly, and schedules deletion of the default user. A reset removes every editable user
 * except the default one. All user, time zone and host changes go through the injected front
 * controller, and each configuration step reports its own progress stage.
 */
using NLog;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Services;
using LanroLia.Library.Utils;
using LanroLia.Platform.Plugin.NirvanaSetupWizard;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;
using LanroLia.Platform.Plugin.VSAManagement.VSA.DataProviders;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management.Exceptions;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Wizard
{
    internal class WizardService : IWizardService, IPlatformService
    {
        /// <summary>
        /// Folder next to the executing assembly that holds the shell scripts run after the wizard
        /// completes.
        /// </summary>
        private const string ScriptFolder = "Scripts";
        private const string RestartTUIBashFile = "restart_tui_service.sh";
        private const string UponICWCompletionBashFile = "upon_icw_completion.sh";

        #region Ctor

        public WizardService(IVSAFrontController frontController, IZeroDayWizardSettingsProvider wizardSettingsProvider)
        {
            _frontController = frontController;
            _wizardSettingsProvider = wizardSettingsProvider;
        }

        /// <summary>
        /// Chooses the implementation by OS: Linux gets this class, any other platform gets
        /// WindowsWizardService. Both receive a JSON-backed settings provider built on the persist
        /// service's storage. The cast to IWizardService gives the two branches of the conditional
        /// one common type.
        /// </summary>
        public static IWizardService CreateInstance(IPersistService persistService, IVSAFrontController frontController)
        {
            var isLinuxCurrentSystem = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);
            var zeroDayWizardSettingsProviderJson = new ZeroDayWizardSettingsProviderJson(persistService.Storage);

            return isLinuxCurrentSystem
                       ? new WizardService(frontController, zeroDayWizardSettingsProviderJson) as IWizardService
                       : new WindowsWizardService(frontController, zeroDayWizardSettingsProviderJson);
        }
        #endregion


        /// <summary>
        /// Method to reset users and zero day wizard.
        /// </summary>
        public virtual Task ResetZeroDayWizardAsync(ICommandExecutionContext context)
        {
            _logger.Info("Reset zero day wizard.");

            // Builds a command context from the execution context's cancel token, progress and
            // metadata for the user calls that follow.
            var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            // A true flag means the wizard has not completed yet. False, including the case where
            // no settings exist, means the appliance is configured, so the reset is refused with
            // status code 1.
            if (!GetZeroDayWizardStatus())
            {
                _logger.Warn("Not reset if appliance configured");
                throw new OperationStatusException("Not reset if appliance configured", 1);
            }

            // The method is not async, so the refusal above is thrown straight to the caller; only
            // the user removal itself is returned as a task.
            return ResetUsersAsync(cmdContext);
        }
        /// <summary>
        /// Run the zero day wizard.
        /// </summary>
        public virtual async Task RunZeroDayWizardAsync(DtoZeroDayWizardParams wizardParams, ICommandExecutionContext context)
        {
            _logger.Info("Run Zero Day Wizard.");

            // Same gate as the reset: the wizard runs only while the persisted flag is still true.
            if (!GetZeroDayWizardStatus())
            {
                _logger.Warn("Not run if appliance configured");
                throw new OperationStatusException("Not run if appliance configured", 1);
            }
            //Checking input data.

            ValidateDtoAdministrationLoginParams(wizardParams.AdministrationLoginParams);

            var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            // Progress stages and their weights depend on whether admin login data was supplied;
            // see CreateProgressInstance.
            var _progress = CreateProgressInstance(wizardParams, context);
            var _progressUtilityAdapter = new OperationProgressAdapter(context, _progress);

            _logger.Info("Report: 'Preparing' stage started");
            _progress.ReportStageStart(ProgressStage.OperationProgressStagePreparing, 2);

            // Each of these three steps returns early and logs a skip when its input is null (or,
            // for the hostname, empty).
            ConfigurateTimeZone(wizardParams.TimeZoneConfig, _progress);
            await ConfigurateAdministrationLoginParamsAsync(wizardParams.AdministrationLoginParams, _progress, cmdContext);
            ConfigurateHostName(wizardParams.HostName, _progress);

            // The flag is cleared only after every configuration step succeeds. If any step
            // throws, the flag stays true and the wizard can be run again.
            SetZeroDayWizardStatus(false);

            _progress.ReportStageStart(ProgressStage.OperationProgressStageFinalizing, Convert.ToUInt32(95));

            // Neither script call can fail the wizard: both catch and log every exception.
            await RestartDependentService();
            
            await DisableTimeSyncAndRestartVSAN();
            

            // The context of the Finished stage is handed to the delayed default-user removal.
            ICommandContext _progress_stage_ = _progress.ReportStageStart(ProgressStage.OperationProgressStageFinished);

            TryRemoveDefaultUser(wizardParams.AdministrationLoginParams, _progress_stage_, cmdContext);
        }

        /// <summary>
        /// Schedules deletion of the default account only when the chosen admin is a different user
        /// that now exists with the GlobalAdministrator role. For example, UserName "USER" matches
        /// the default "user" case-insensitively, so nothing is deleted.
        /// </summary>
        private void TryRemoveDefaultUser(DtoAdministrationLoginParams adminLoginParams, ICommandContext commandContext, ICommandContext cmdContext)
        {
            if (adminLoginParams == null)
            {
                _logger.Info("[FRW]: Skip removing default user..");
                return;
            }

            var username = adminLoginParams.UserName;

            if (!IsDefaultUser(username) && NewUserWasCreated(username, cmdContext))
            {
                _logger.Info("Default user wiil be delete.");

                // Fire-and-forget: the wizard returns before this removal runs 15 seconds later.
                RemoveDefaultUserWithDelay(commandContext, TimeSpan.FromSeconds(15));
            }
            else
            {
                _logger.Info("Default user will not be deleted.");
            }
        }

        /// <summary>
        /// Requires the named user to exist, matched by exact name, and to hold the
        /// GlobalAdministrator role; otherwise it throws with status code 1. Every other user
        /// marked editable is then removed in a single front-controller call.
        /// </summary>
        private async Task RemoveAllEditableUsersExceptAsync(string username, ICommandContext cmdContext)
        {
            _logger.Info($"Start cleaning all users except '{username}'");

            var allUsers = GetAllUsers(cmdContext);

            var user = allUsers
                .FirstOrDefault(x => x.User.Name == username && x.RolesLinkedToUser?.Any(r => r.RoleName == DtoRoleType.GlobalAdministrator) == true);

            if (user == null)
            {
                _logger.Warn($"User '{username}' not exists");
                throw new OperationStatusException($"User '{username}' not exists", 1);
            }

            _logger.Info($"Users except '{username}' will be removed.");

            // Despite the variable name, these are the identities that will be deleted: editable
            // users whose name differs from the kept user.
            var undeletableUsers = allUsers
                .Where(x => !x.User.Name.Equals(user.User.Name) && x.IsEditable)
                .Select(x => x.UserIdentity)
                .ToList();

            await _frontController.RemoveUsersAsync(undeletableUsers, cmdContext);

            _logger.Info($"User except '{username}' has been deleted.]");
        }

        private IEnumerable<DtoUserAccessData> GetAllUsers(ICommandContext context)
        {
            // Blocks synchronously on the async front-controller call.
            return _frontController.GetUsersAccessDataAsync(string.Empty, context).GetAwaiter().GetResult();
        }

        private void ValidateDtoAdministrationLoginParams(DtoAdministrationLoginParams administrationLoginParams)
        {
            // Both a user name and a new password are required. The check runs before any progress
            // or configuration starts, so a failure leaves the appliance unchanged.
            if (administrationLoginParams == null
                    || (string.IsNullOrEmpty(administrationLoginParams.UserName) || string.IsNullOrEmpty(administrationLoginParams.NewPassword)))
            {
                _logger.Error(Error.ERR_ADMIN_ACCOUNT_FOR_ICW_NOT_CPECIFIED);
                throw new InvalidArgumentException(Error.ERR_ADMIN_ACCOUNT_FOR_ICW_NOT_CPECIFIED);
            }
        }

        private string GetScriptsPath()
        {

            // If the assembly location has no directory, the fallback is an empty string, which
            // yields the relative path "Scripts".
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, ScriptFolder);
        }

        private async Task RestartDependentService()
        {
            try
            {
                _logger.Info($"Restart {RestartTUIBashFile}");
                var command = Path.Combine(GetScriptsPath(), RestartTUIBashFile) ?? "";
                // Waits up to 30 seconds, and a non-zero exit is logged at error level. The
                // resulting exception is caught below.
                await ExecuteCommandResultStringAsync(command, true, 30 * 1000);
            }
            catch (Exception ex)
            {
                _logger.Error($"Restart {RestartTUIBashFile} failed with error: {ex.Message}");
            }
        }
        /// <summary>
        /// Runs the completion script with the same 30-second timeout and the same policy of
        /// logging any failure instead of propagating it.
        /// </summary>
        public async Task DisableTimeSyncAndRestartVSAN()
        {
            try
            {
                _logger.Info($"Restart {UponICWCompletionBashFile}");
                var command = Path.Combine(GetScriptsPath(), UponICWCompletionBashFile) ?? "";
                await ExecuteCommandResultStringAsync(command, true, 30 * 1000);
            }
            catch (Exception ex)
            {
                _logger.Error($"Restart {UponICWCompletionBashFile} failed with error: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs a bash command through BashToShellAdapter and returns its standard output. A
        /// ShellCommandException is logged with the full command details and rethrown as a plain
        /// Exception carrying only its message. A non-zero exit code throws an Exception whose
        /// message is the command's error output; logError only chooses whether that failure is
        /// logged as an error or a warning. On success, leading and trailing newlines are trimmed,
        /// so "done\n" becomes "done".
        /// </summary>
        private async Task<string> ExecuteCommandResultStringAsync(string command, bool logError, int? timeoutMs)
        {
            _logger.Debug($"ExecuteBash: {command}");
            ShellCommand cmd;
            try
            {
                cmd = await BashToShellAdapter.ExecuteBashCommandErrorCheckAsync(command, timeoutMs);
            }
            catch (ShellCommandException ex)
            {
                var scmd = ex.Command;
                _logger.Error(
                    $"Execution error:{Environment.NewLine}" +
                    $"CommadInput: {command}{Environment.NewLine}" +
                    $"Commad: {scmd.CommandText}{Environment.NewLine}" +
                    $"Arguments: {StringUtil.JoinFilter(", ", scmd.Arguments)}{Environment.NewLine}" +
                    $"Exit code: {scmd.ExitCode}{Environment.NewLine}" +
                    $"Output: {scmd.Output}{Environment.NewLine}" +
                    $"Error output: {scmd.Error}{Environment.NewLine}" +
                    $"Timeout: {scmd.CommandTimeout.TotalSeconds} sec{Environment.NewLine}" +
                    $"Execution time: {scmd.ExecutionTime.TotalSeconds} sec{Environment.NewLine}" +
                    $"Error message: {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");
                throw new Exception(ex.Message);
            }

            if (cmd.ExitCode != 0)
            {
                var cmdOutput = cmd.ExitCode == 0 ? string.Empty : cmd.Error;
                if (logError)
                {
                    _logger.Error($"ExecuteBash error: Command: {command}. Error: {cmdOutput}");
                }
                else
                {
                    _logger.Warn($"ExecuteBash error: Command: {command}. Error: {cmdOutput}");
                }
                throw new Exception(cmdOutput);
            }
            var cmdResult = cmd.Output.Trim('\n');
            _logger.Debug($"ExecuteBash result: '{cmdResult}'");
            return cmdResult;
        }

        private bool IsDefaultUser(string username)
        {
            // Case-insensitive comparison against the default admin name.
            return DefaultAdminUsername.Equals(username, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool NewUserWasCreated(string username, ICommandContext context)
        {
            // Blocks synchronously. The name match below ignores case, and a null user list is
            // treated as no match.
            var users = _frontController.GetUsersAsync(string.Empty, context).GetAwaiter().GetResult();

            var user = users?.FirstOrDefault(p => p.Name.Equals(username, StringComparison.InvariantCultureIgnoreCase));

            if (user == null)
            {
                return false;
            }

            // Returns true only if the user found above holds the GlobalAdministrator role.
            return _frontController.UserContainsAnyRole(user, new[] { RoleType.GlobalAdministrator }).GetAwaiter().GetResult();
        }
        private void ConfigurateTimeZone(DtoTimeZoneSettings timeZoneSettings, ZeroDayWizardProgress progress)
        {
            _logger.Info($"Configure time zone.");
            if (timeZoneSettings == null)
            {
                _logger.Info($"[FRW]: TimeZoneConfig was skipped.");
                return;
            }
            _logger.Info($"[FRW]: Configurate timezone. [TimeZoneId: {timeZoneSettings.TimeZoneId}, TymeSyncMode: {timeZoneSettings.DateTimeSynchronizationMode}]");

            // Starting the stage yields the command context that the front controller uses for
            // this change.
            _frontController.ChangeTimeZoneSettings(
                timeZoneSettings,
                progress.ReportStageStart(ProgressStage.OperationProgressStageChangeTimeZoneSettings));

            _logger.Info($"Time zone setting is completed.");
        }

        /// <summary>
        /// Looks the user up by exact name. A missing user is created with the GlobalAdministrator
        /// role. An existing user is edited instead: email, full name and password are updated, the
        /// role is added, and the account is identified by the Id, Name and OriginSystem taken from
        /// the lookup.
        /// </summary>
        private async Task ConfigurateAdministrationLoginParamsAsync(DtoAdministrationLoginParams administrationLoginParams, ZeroDayWizardProgress progress, ICommandContext context)
        {
            if (administrationLoginParams == null)
            {
                _logger.Info($"[FRW]: User password changing was skipped.");
                return;
            }

            // Create or set privileges for the new user
            _logger.Info($"Start configure the administrator user. [Username: '{administrationLoginParams.UserName}', FullName: '{administrationLoginParams.FullName}', Email: '{administrationLoginParams.Email}']");

            var administratorData = administrationLoginParams;
            // Have to use the same function as in ManageUsers => EditUserAsync because multiple changes are required
            var user = (await _frontController.GetUsersAccessDataAsync(string.Empty, context))
                .FirstOrDefault(x => x.User.Name == administratorData.UserName);

            // Each branch reports its own progress stage, either create or edit.
            if (user == null)
            {
                _logger.Info($"[FRW]: User '{administratorData.UserName}' not found, create with role {RoleType.GlobalAdministrator.ToString()}");
                await _frontController.CreatePrivilegedUserAsync(new DtoPrivilegedUserCreationContext
                {
                    AccountCreationContext = new DtoUserCreationContext
                    {
                        Username = administratorData.UserName,
                        Email = administratorData.Email,
                        FullName = administratorData.FullName,
                        Password = administratorData.NewPassword
                    },
                    RolesToInclude = new List<DtoRoleType> { DtoRoleType.GlobalAdministrator }
                },
                progress.ReportStageStart(ProgressStage.OperationProgressStageCreatePrivilegedUser));
            }
            else
            {
                _logger.Info($"[FRW]: User '{administratorData.UserName}' found, include role {RoleType.GlobalAdministrator.ToString()}");
                await _frontController.EditPrivilegedUserAsync(new DtoPrivilegedUserEditContext
                {
                    Email = administratorData.Email,
                    FullName = administratorData.FullName,
                    RolesToInclude = new List<DtoRoleType>() { DtoRoleType.GlobalAdministrator },
                    NewPassword = administratorData.NewPassword,
                    Username = administratorData.UserName,
                    UserIdentity = new DtoUserNodeIdentity()
                    {
                        Id = user.User.Id,
                        Name = user.User.Name,
                        OriginSystem = user.User.OriginSystem
                    }
                },
                progress.ReportStageStart(ProgressStage.OperationProgressStageEditPrivilegedUser));
            }

            _logger.Info($"Admin user was configured. [Username: '{administrationLoginParams.UserName}']");
        }

        /// <summary>
        /// Returns immediately. The removal runs on a continuation after the delay, and the caller
        /// neither waits for it nor sees its outcome.
        /// </summary>
        private void RemoveDefaultUserWithDelay(ICommandContext commandContext, TimeSpan delay)
        {
            Task
                .Delay(delay)
                .ContinueWith(_ => RemoveDefaultUser(commandContext));
        }

        /// <summary>
        /// Matches the default name with an exact, case-sensitive comparison. If no such user
        /// exists, it logs a warning and returns without error.
        /// </summary>
        private async Task RemoveDefaultUser(ICommandContext commandContext)
        {

            var users = await _frontController.GetUsersAsync(string.Empty, commandContext);
            var user = users?.FirstOrDefault(p => p.Name.Equals(DefaultAdminUsername));

            if (user == null)
            {
                _logger.Warn($"The default system administrator '{DefaultAdminUsername}' was not found.");
                return;
            }
            _logger.Info($"Remove the default system administrator '{DefaultAdminUsername}.'");


            await _frontController.RemoveUsersAsync(new[] { user }, commandContext);
        }

        private void ConfigurateHostName(string hostName, ZeroDayWizardProgress progress)
        {
            // A null or empty hostname leaves the host settings untouched.
            if (string.IsNullOrEmpty(hostName))
            {
                _logger.Info($"[FRW]: Hostname changing was skipped.");
                return;
            }

            _logger.Info($"[FRW]: Change hostname to '{hostName}'");
            _frontController.ChangeHostNetworkSettings(hostName,
                progress.ReportStageStart(ProgressStage.OperationProgressStageChangeHostNetworkSettings));
        }

        private ZeroDayWizardProgress CreateProgressInstance(DtoZeroDayWizardParams wizardParams, ICommandExecutionContext context)
        {
            // Stage durations: Preparing and Finalizing take 1 second each, and ChangeUserPassword
            // adds 2 seconds when admin login data is present.
            var stages = new Dictionary<ProgressStage, TimeSpan>
            {
                {ProgressStage.OperationProgressStagePreparing, new TimeSpan(0, 0, 1) },
                {ProgressStage.OperationProgressStageFinalizing, new TimeSpan(0, 0, 1) }
            };

            if (wizardParams.AdministrationLoginParams != null)
            {
                stages.Add(ProgressStage.OperationProgressStageChangeUserPassword, new TimeSpan(0, 0, 2));
            }

            return new ZeroDayWizardProgress(context, stages, true);
        }

        /// <summary>
        /// Read-modify-write of the persisted settings. If no settings object can be read, it logs
        /// an error and writes nothing, so the flag stays as it was.
        /// </summary>
        protected void SetZeroDayWizardStatus(bool run)
        {
            _logger.Info($"Set Zero Day Wizard status. [Status: {run}]");

            var wizardSettings = _wizardSettingsProvider.GetObject();

            if (wizardSettings == null)
            {
                _logger.Error($"Get Zero Day Wizard settings error.");
                return;
            }

            wizardSettings.RunZeroDayWizard = run;

            _wizardSettingsProvider.SetObject(wizardSettings);
        }
        private bool GetZeroDayWizardStatus()
        {
            // Missing settings read as false, meaning the wizard counts as already completed.
            return _wizardSettingsProvider.GetObject()?.RunZeroDayWizard ?? false;
        }
        private Task ResetUsersAsync(ICommandContext context)
        {
            // A reset keeps only the default admin, who must exist with the GlobalAdministrator
            // role.
            return RemoveAllEditableUsersExceptAsync(DefaultAdminUsername, context);
        }
        /// <summary>
        /// Default admin account name. IsDefaultUser and NewUserWasCreated compare names ignoring
        /// case; the removal and reset lookups compare exactly.
        /// </summary>
        private string DefaultAdminUsername = "user";
        private NLog.ILogger _logger = LogManager.GetCurrentClassLogger();
        private IVSAFrontController _frontController;
        private IZeroDayWizardSettingsProvider _wizardSettingsProvider;
    }
}
