using LanroLia.Common.Authentication.DTO;
using System;
using LanroLia.Common.DTO;

namespace LanroLia.Common.Authentication.Identity
{
    /// <summary>
    /// Defines an interface that provides Application level authentication features.
    /// </summary>
    public interface IAccountManager
    {
        /// <summary>
        /// Returns the manager itself so that it can be registered straight from a service factory.
        /// </summary>
        public IAccountManager Initialize(IServiceProvider services);
        /// <summary>
        /// Tries to authenticate the user with username and password.
        /// Returns a token or error.
        /// </summary>
        /// <param name="username">user name to login</param>
        /// <param name="password">password</param>
        /// <param name="autologin">enable autologin</param>
        /// <returns>1) token on success, 2) error code on failure</returns>
        DtoStatus Login(string username, string password, bool autologin);

        /// <summary>
        /// Terminates user session.
        /// </summary>
        /// <param name="token">user token</param>
        DtoStatus Logout(string token);

        /// <summary>
        /// Registers user in the 'internal' Database.
        /// </summary>
        /// <param name="username">user name to login</param>
        /// <param name="password">password</param>
        /// <returns>operation status [success|error]</returns>
        DtoStatus Register(string username, string password);

        /// <summary>
        /// Returns user information using token as identification parameter.
        /// </summary>
        /// <param name="token">user token</param>
        /// <returns>user information</returns>
        DtoStatus WhoAmI(string token);

        /// <summary>
        /// Renew user token without requiring user name and password.
        /// </summary>
        /// <param name="token">old token</param>
        /// <returns>new token</returns>
        DtoStatus RenewJwt(string token);

        /// <summary>
        /// Declared parameter name aside, FindUserById takes the user id.
        /// </summary>
        DtoUser FindUserByName(string name);
        DtoUser FindUserById(string name);


        /// <summary>
        /// Raised when a new account is added through this manager.
        /// </summary>
        event EventHandler<UserAccountEventArgs> UserAdded;
    }
}
