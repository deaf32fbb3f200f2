/*
 * Configures permissions for accounts served by any IAccountPermissionsProvider and
 * IUserDataProvider pair. Both are passed to the shared base class, and this class adds a check on
 * member actions. ValidateAction sends an edit request to the action validator's editing check and
 * a remove request to its removing check.
 */
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    internal class SystemAccountPermissionsConfigurator : AccountPermissionsConfiguratorBase
    {
        private IActionValidator _actionValidator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public SystemAccountPermissionsConfigurator(
            IAccountPermissionsProvider linuxConfigProvider,
            IUserDataProvider userDataProvider, IActionValidator actionValidator) :
            base(linuxConfigProvider, userDataProvider)
        {
            // Only the validator is stored here, because both providers go to the base
            // constructor.
            _actionValidator = actionValidator;
        }

        public override void ValidateAction(RoleBasedAccessControlProvider.DtoMemberRole memberRole, RoleBasedAccessControlProvider.MemberActionType action)
        {
            switch (action)
            {
                case RoleBasedAccessControlProvider.MemberActionType.Edit:
                    _actionValidator.ValidateUserEditing(memberRole);
                    break;
                case RoleBasedAccessControlProvider.MemberActionType.Remove:
                    _actionValidator.ValidateUserRemoving(memberRole);
                    break;
                // An action other than Edit or Remove is logged as a warning. It is then rejected
                // with a NotImplementedException whose localized unknown-action message is
                // formatted with the action.
                default:
                    _logger.Warn($"Unknown action type: {action}");
                    throw new NotImplementedException(string.Format(Error.ERR_MSG_UNKNOWN_USER_ACTION_TYPE, action));
            }
        }
    }
}
