/*
 * Extends IPlatformService with sign-in: login by password or token, token renewal and logout,
 * plus lookups of one user by token or of all users as a query.
 */
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Configuration;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using UserManagement.DTO;

namespace LanroLia.Common.Services
{
    /// <summary>
    /// Signs users in and out and renews their tokens.
    /// </summary>
    public interface IAuthorizationService : IPlatformService
    {
        SignInContext Login(LoginParams loginParams);

        Task<AuthTokens> RenewJwtAsync(string refreshToken);

        IUserIdentity GetUserIdentityByToken(string accessToken);

        Task<bool> LogoutAsync(string token);

        DtoUserAccess FindUserByToken(string token);

        IQueryable<DtoUser> GetUsers();
    }
}
