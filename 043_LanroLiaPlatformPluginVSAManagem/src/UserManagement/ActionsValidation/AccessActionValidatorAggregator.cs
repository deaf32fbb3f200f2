/*
 * Combines several access-action validators into one, so a caller makes a single call that is
 * passed on to each validator in the order given to the constructor. Async checks are awaited one
 * at a time, so validators run in sequence and never concurrently. A validator that throws ends
 * the loop, and the validators after it never see that action. The validator array is the only
 * state.
 */
using RoleBasedAccessControlProvider.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation
{
    internal class AccessActionValidatorAggregator : IAccessActionValidator
    {
        private IAccessActionValidator[] _validators;

        /// <summary>
        /// With no arguments, params yields an empty array, so every validation method returns
        /// without checking anything.
        /// </summary>
        public AccessActionValidatorAggregator(params IAccessActionValidator[] validators)
        {
            _validators = validators;
        }

        public void ValidateUserCreating(PrivilegedUserCreationContext creationContext)
        {
            foreach (var validator in _validators)
                validator.ValidateUserCreating(creationContext);
        }

        /// <summary>
        /// Each validator's task is awaited before the next starts, so a later validator can rely
        /// on the earlier ones having passed.
        /// </summary>
        public async Task ValidateUserRemovingAsync(global::UserManagement.DTO.IUserIdentity userIdentity)
        {
            foreach (var validator in _validators)
                await validator.ValidateUserRemovingAsync(userIdentity);
        }

        public async Task ValidateUserEditingAsync(IUserAccessEditContext editContext)
        {
            foreach (var validator in _validators)
                await validator.ValidateUserEditingAsync(editContext);
        }

        public void ValidateGroupRemoving(string groupId)
        {
            foreach (var validator in _validators)
                validator.ValidateGroupRemoving(groupId);
        }

        public void ValidateGroupEditing(GroupEditContext editContext)
        {
            foreach (var validator in _validators)
                validator.ValidateGroupEditing(editContext);
        }
    }
}
