using System.Collections.Generic;
using RoleBasedAccessControlProvider.AccountResolver;

namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// Joins an account system's preconfigured permissions, its user lookup and the validation of
    /// actions on its users.
    /// </summary>
    public interface IAccountPermissionsConfigurator
    {
        string OriginSystem { get; }

        IUserDataProvider UserDataProvider { get; }

        IEnumerable<MemberInfo> GetPreconfiguredUserRoles();

        void ValidateAction(DtoMemberRole memberRole, MemberActionType action);
    }

}
