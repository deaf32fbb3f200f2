/*
 * Applies a request to change one user's SSH access and, if asked, start the SSH service.
 * ChangeUserSshConfigAsync fetches the user's access data through the local user controller and
 * fails if none is found. It then grants or revokes the user's SSH connection through the SSH
 * configurator, and only after that starts the service. Failures reach the caller as
 * OperationException with localized messages, and each completed change writes an event log entry
 * carrying the command's metadata.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using UserManagement.DTO;
using LocalizationError = LanroLia.Platform.Plugin.VSAManagement.LocalizationResources.Error;
using LocalizationInfo = LanroLia.Platform.Plugin.VSAManagement.LocalizationResources.Info;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement;

internal class UserEnvironmentController : IUserEnvironmentController
{
    private readonly ILocalUserController _userController;
    private readonly ISshConfigurator _sshConfigurator;
    private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

    public UserEnvironmentController(ILocalUserController userController, ISshConfigurator sshConfigurator)
    {
        _userController = userController;
        _sshConfigurator = sshConfigurator;
    }

    /// <summary>
    /// Permissions are changed before the service is started, so if the permission change throws,
    /// the service start is never attempted.
    /// </summary>
    public virtual async Task ChangeUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext cmdContext)
    {
        _logger.Info($"Change user SSH configuration. " +
                     $"[AllowSshConnetion: {userSshParams.AllowSshConnection}, User: {userSshParams.UserIdentity.Name}, EnableSsh: {userSshParams.EnableSshService}]");

        var userData = await _userController.GetUserAccessDataAsync(userSshParams.UserIdentity, cmdContext);
        if (userData is null)
        {
            _logger.Error($"User not found. [Username: {userSshParams.UserIdentity.Name}, Origin: {userSshParams.UserIdentity.OriginSystem}, NodeId: {userSshParams.UserIdentity.NodeId}]");
            throw new OperationException(string.Format(LocalizationError.ERR_MSG_USER_NOT_FOUND, userSshParams.UserIdentity.Name));
        }
        await ChangeUserSshPermissionsAsync(userData, userSshParams.AllowSshConnection, cmdContext);
        if (userSshParams.EnableSshService)
        {
            await EnableSshAsync(cmdContext);
        }
    }

    /// <summary>
    /// The event log entry is written before the start attempt, so an "enable SSH" entry exists
    /// even when starting then fails.
    /// </summary>
    private async Task EnableSshAsync(ICommandContext cmdContext)
    {
        _logger.Info("Enabling SSH.");
        EventLog.EventLog.Instance.WriteEntry(EEventCode.EnableSSH, cmdContext.Metadata, ELogEventSeverity.Info, LocalizationInfo.ENABLE_SSH);
        try
        {
            await _sshConfigurator.StartSsh();
        }
        catch (ServiceStartLimitHitException ex)
        {
            // This handler comes before the general one so the start-limit case gets its own
            // message; unlike the general case, the caught exception is not attached as the inner
            // exception.
            _logger.Error("SSH enabling error. Message: " + ex.Message);
            _logger.Debug("Stack Trace: " + ex.StackTrace);
            throw new OperationException(LocalizationError.ERR_MSG_SSH_START_LIMIT_HIT_ERROR);
        }
        catch (Exception e)
        {
            _logger.Error("SSH enabling error. Message: " + e.Message);
            _logger.Debug("Stack Trace: " + e.StackTrace);
            throw new OperationException(LocalizationError.ERR_MSG_SSH_ENABLE_ERROR, e);
        }
    }

    private async Task ChangeUserSshPermissionsAsync(DtoUserAccessData userAccessData, bool allowSsh, ICommandContext cmdContext)
    {
        var username = userAccessData.User.Name;
        _logger.Info($"Set AllowSSH for '{username}' to '{allowSsh}'");
        try
        {
            if (allowSsh)
            {
                await AllowUserConnectViaSsh(userAccessData.User, cmdContext);
                // Returning here means granting access never runs the role check that guards
                // revoking.
                return;
            }

            // Throws OperationException before the configurator is touched when roles still grant
            // SSH access.
            ValidateForbiddingSshPermissions(userAccessData);

            await ForbidUserConnectViaSsh(userAccessData.User, cmdContext);
        }
        catch (OperationException)
        {
            // Rethrown as-is so the specific message from validation is not replaced by the
            // generic permission-change error below.
            throw;
        }
        catch (Exception ex)
        {
            _logger.Error("Error changing user permission to connect via SSH. Message: " + ex.Message);
            _logger.Debug("Stack Trace: " + ex.StackTrace);
            throw new OperationException(string.Format(LocalizationError.ERR_MSG_ALLOW_CONNECT_USER_SSH_ERROR, username), ex);
        }
    }

    private void ValidateForbiddingSshPermissions(DtoUserAccessData userAccessData)
    {
        // Missing roles make the ?. chain yield null, and "== true" turns that into false.
        // Example: one role with a permission { ResourceName "ssh", AccessModes [ReadWrite] }
        // gives true and blocks revoking. A role granting only modes other than ReadWrite, or a
        // permission with null AccessModes, gives false. The name match is exact and
        // case-sensitive.
        var hasPermissions =
            userAccessData.RolesLinkedToUser?
            .Where(p => p.Permissions != null)
            .SelectMany(p => p.Permissions)
            .Distinct()
            .Any(p => p.ResourceName == "ssh"
                      && p.AccessModes?.Any(mode => mode == DtoAccessType.ReadWrite) == true) == true;

        if (hasPermissions)
        {
            _logger.Warn($"The user '{userAccessData.User.Name}' has SSH permissions configured using Access Management. You cannot forbid connection to SSH with the current command.");
            throw new OperationException(string.Format(LocalizationError.ERR_MSG_FORBID_SSH_ACCESS_NOT_ALLOWED, userAccessData.User.Name));
        }
    }

    private async Task AllowUserConnectViaSsh(IUserIdentity user, ICommandContext cmdContext)
    {
        var username = user.Name;
        // The event entry is written only after the configurator call completes; if it throws,
        // nothing is logged to the event log here.
        await _sshConfigurator.AllowConnectUserSshAsync(user);
        EventLog.EventLog.Instance.WriteEntry(EEventCode.AllowConnectUserViaSSH, cmdContext.Metadata, ELogEventSeverity.Info, string.Format(
            LocalizationInfo.ALLOW_CONNECT_VIA_SSH, username));
    }

    private async Task ForbidUserConnectViaSsh(IUserIdentity user, ICommandContext cmdContext)
    {
        // As with allowing, the event entry follows a completed configurator call and is skipped
        // if that call throws.
        await _sshConfigurator.DisableSshAccessAsync(user);
        EventLog.EventLog.Instance.WriteEntry(EEventCode.ForbidConnectUserViaSSH, cmdContext.Metadata, ELogEventSeverity.Info, string.Format(
            LocalizationInfo.FORBID_CONNECT_VIA_SSH, user.Name));
    }
}
