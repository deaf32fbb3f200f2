/*
 * Configures permissions for vCenter accounts by passing a vCenter permissions provider and a
 * vCenter user data adapter to the shared base class. ValidateAction routes Edit to the action
 * validator's user-editing check and Remove to its user-removing check. It accepts no other
 * action.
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
    internal class VCenterAccountPermissionsConfigurator : AccountPermissionsConfiguratorBase
    {
        private IActionValidator _actionValidator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public VCenterAccountPermissionsConfigurator(
            VCenterConfigPermissionsProvider vcenterConfigProvider,
            VCenterUserDataProviderAdapter userDataProvider, IActionValidator actionValidator) :
            base(vcenterConfigProvider, userDataProvider)
        {
            // Only the validator is stored here, because the permissions provider and the user
            // data adapter are handed to the base constructor.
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
                // with a NotImplementedException that carries the localized unknown-action
                // message, filled in with the action.
                default:
                    _logger.Warn($"Unknown action type: {action}");
                    throw new NotImplementedException(string.Format(Error.ERR_MSG_UNKNOWN_USER_ACTION_TYPE, action));
            }
        }
    }
}
