/*
 * Allows a member to be removed or edited only when the member's IsEditable flag is set. Otherwise
 * it logs the refusal and throws InvalidActionException with a localized message that includes the
 * member name. Both checks log at Info level on entry and on success. The class holds no state
 * except its logger.
 */
using NLog;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources; 
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation.Exceptions;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation
{
    internal class BasedAppConfigActionValidator : IActionValidator, IUserActionValidator
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public BasedAppConfigActionValidator()
        {
        }

        /// <summary>
        /// The caller must pass a non-null user, because the first log line reads its properties
        /// before the check runs.
        /// </summary>
        public void ValidateUserRemoving(DtoMemberRole user)
        {
            _logger.Info($"User removing command validation. [Name: {user.MemberName}, Id: {user.InternalMemberId}]");
            if (user.IsEditable)
            {
                _logger.Info($"User removing command validation successfully. [Name: {user.MemberName}, Id: {user.InternalMemberId}]");
                return;
            }
            _logger.Info($"The user '{user.MemberName}' cannot be removed.");
            // The member name is the only value formatted into the resource message, so the
            // exception text shows which member was refused.
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_USER_REMOVING, user.MemberName));
        }

        /// <summary>
        /// This applies the same editability rule as removal, and only the log wording and resource
        /// message differ, so a change to the rule has to be made in both methods.
        /// </summary>
        public void ValidateUserEditing(DtoMemberRole user)
        {
            _logger.Info($"User editing command validation. [Name: {user.MemberName}, Id: {user.InternalMemberId}]");
            if (user.IsEditable)
            {
                _logger.Info($"User editing command validation successfully. [Name: {user.MemberName}, Id: {user.InternalMemberId}]");
                return;
            }
            _logger.Info($"The user '{user.MemberName}' cannot be edited.");
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_USER_EDITING, user.MemberName));
        }
    }
}
