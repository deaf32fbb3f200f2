/*
 * Reads and stores extra per-user account data as UserAdditionalData records.
 */
using System.Dynamic;
using AccountProvider;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccountManagement
{
    public interface IUserAccountAdditionalDataService
    {
        /// <summary>
        /// Looks up by IUserIdentity, while adding takes only the record.
        /// </summary>
        UserAdditionalData GetAdditionalData(global::UserManagement.DTO.IUserIdentity user);

        void AddUserAdditionalData(UserAdditionalData additionalData);
    }
}
