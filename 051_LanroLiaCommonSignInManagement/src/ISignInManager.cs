using LanroLia.Common.SignInManagement.Dto;
using Microsoft.IdentityModel.Tokens;

namespace LanroLia.Common.SignInManagement
{
    /// <summary>
    /// Signs users in and out with one kind of account and renews their tokens.
    /// </summary>
    public interface ISignInManager
    {
        /// <summary>
        /// The rules that tokens of this manager are checked with.
        /// </summary>
        ITokenValidator TokenValidator { get; }

        SignInContext Login(LoginParams loginParams);

        bool Logout(string token);

        AuthTokens RenewJwt(string token);

        UserSessionContext GetUserByToken(string token);
    }

    /// <summary>
    /// Ends user sessions chosen by a claim.
    /// </summary>
    public interface ISessionTerminator
    {
        void RemoveSessionsByClaim(string claimType, string claimValue);
    }

    public interface ITokenValidator
    {
        /// <summary>
        /// Its AuthenticationType names the kind of account ("amr" claim of the tokens).
        /// </summary>
        TokenValidationParameters TokenValidationParameters { get; }
    }
}
