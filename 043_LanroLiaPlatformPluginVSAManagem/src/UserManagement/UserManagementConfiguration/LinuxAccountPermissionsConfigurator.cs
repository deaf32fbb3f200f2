/*
 * Configures permissions for Linux accounts by handing a Linux permissions provider and a Linux
 * user data adapter to the shared base class. It also checks member actions before they run.
 * ValidateAction routes an edit request to the validator's user-editing check and a remove request
 * to its user-removing check.
 */
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.PermissionConfigProvider;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters;
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    internal class LinuxAccountPermissionsConfigurator : AccountPermissionsConfiguratorBase
    {
        private IUserActionValidator _actionValidator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public LinuxAccountPermissionsConfigurator(
            LinuxConfigPermissionsProvider linuxConfigProvider,
            LinuxUserDataProviderAdapter userDataProvider, IUserActionValidator actionValidator) :
            base(linuxConfigProvider, userDataProvider)
        {
            // Only the validator is stored here, because the permissions provider and the user
            // data adapter are passed to the base constructor.
            _actionValidator = actionValidator;
        }

        public override void ValidateAction(DtoMemberRole memberRole, MemberActionType action)
        {
            switch (action)
            {
                case MemberActionType.Edit:
                    _actionValidator.ValidateUserEditing(memberRole);
                    break;
                case MemberActionType.Remove:
                    _actionValidator.ValidateUserRemoving(memberRole);
                    break;
                // An action other than Edit or Remove is logged as a warning. It is then rejected
                // with a NotImplementedException whose localized unknown-action message includes
                // the action.
                default:
                    _logger.Warn($"Unknown action type: {action}");
                    throw new NotImplementedException(string.Format(Error.ERR_MSG_UNKNOWN_USER_ACTION_TYPE, action));
            }
        }
    }
}
