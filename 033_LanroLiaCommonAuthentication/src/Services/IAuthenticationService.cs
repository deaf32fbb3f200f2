using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Configuration;

namespace LanroLia.Common.Services
{
    /// <summary>
    /// The user and role stores and the token validation rules a REST provider authenticates with.
    /// </summary>
    public interface IAuthenticationService : IPlatformService
    {
        IUserStore<DtoUser> GetUserStore();

        IRoleStore<DtoUserRole> GetRoleStore();

        TokenValidationParameters GetTokenValidationParameters();
    }
}
