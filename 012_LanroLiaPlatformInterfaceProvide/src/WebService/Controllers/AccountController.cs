/*
 * Serves the account endpoints under api/v1/account: password login, SSO login from gateway
 * headers, token renewal, logout, current-user lookup and password change. Each endpoint delegates
 * credential work to AuthorizationProvider and returns any issued token prefixed with "Bearer ".
 * SSO login also stores the gateway session id and URL in the process-wide
 * PluginUISessionsManager, keyed by the issued token. Token renewal re-keys that entry to the new
 * token, so the stored gateway session follows the token through renewals made here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Log;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Utils;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Login;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    [Produces("application/json")]
    [Route("api/v1/account")]
    public class AccountController : ControllerBase
    {
        /// <summary>
        /// Every call on the logger uses ?., so a null logger only turns logging off and does not
        /// throw.
        /// </summary>
        private NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private IAccountService _accountService;
        private IUserAccessControlService _userAccessControlService;
        private AuthorizationProvider _authorizationProvider;
        private SessionContext _sessionContext;

        public AccountController(IAccountService accountService,
            IUserAccessControlService userAccessControlService,
            AuthorizationProvider authorizationProvider,
            SessionContext sessionContext)
        {
            _accountService = accountService;
            _userAccessControlService = userAccessControlService;
            _authorizationProvider = authorizationProvider;
            _sessionContext = sessionContext;
        }

        /// <summary>
        /// Handle Login reuqest
        /// </summary>
        /// <param name="model">User Login params (user name, password hash)</param>
        /// <returns>returns jwt token to authorize</returns>
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(UserToken))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [AllowAnonymous]
        [Route("login")]
        public async Task<IActionResult> Login([FromBody] LoginParams model)
        {
            // An invalid body falls through to the final Unauthorized, which is the same answer
            // that rejected credentials get.
            if (ModelState.IsValid)
            {
                var requestContext = _sessionContext.RequestContext;
                // This endpoint reads the request context from the injected SessionContext. A null
                // or empty SecurityToken means the provider refused the login.
                var tokenString = (await _authorizationProvider.LoginAsync(model, requestContext)).SecurityToken;
                if (string.IsNullOrEmpty(tokenString))
                {
                    return Unauthorized();
                }
                // The "Bearer " prefix lets the client put the value into an Authorization header
                // exactly as received.
                return Ok(new UserToken{Token = "Bearer " + tokenString});
            }

            return Unauthorized();
        }

        [HttpPost]
        [ProducesResponseType(200, Type = typeof(UserToken))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [AllowAnonymous]
        [Route("loginSSO")]
        public IActionResult LoginSSO(
            [FromHeader(Name = PluginRequerstHeaderProperties.ApiGateway)]string url,
            [FromHeader(Name = PluginRequerstHeaderProperties.ApiSessionId)]string ssId)
        {
            _logger?.Info("Login SSO ...");

            // Both headers are required. If either is missing or empty, the endpoint answers 400
            // before the provider is called.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(ssId))
            {
                _logger?.Info("Invalid session parameters for SSO");
                return BadRequest();
            }

            var requestContext = this.GetRequestContext();
            // Blocks on the async provider call. GetAwaiter().GetResult() rethrows the original
            // exception instead of wrapping it in an AggregateException as .Result does.
            SignInContext context = _authorizationProvider.LoginSSO(ssId, url, requestContext).GetAwaiter().GetResult();
            string token = context.SecurityToken;

            if (string.IsNullOrEmpty(token))
            {
                _logger?.Warn("SSO not authorized");
                // A rejected SSO session gets Forbid, whereas the password login answers
                // Unauthorized.
                return Forbid();
            }

            _logger?.Info("SSO authorization completed");
            // The link is stored only after a non-empty token exists, so a failed SSO login never
            // creates an entry in the sessions manager.
            LinkUserTokenToVCenterAuthData(token, ssId, url);
            return Ok(new UserToken { Token = "Bearer " + token });
        }


        /// <summary>
        /// Pairs the gateway session id and URL in a PluginUISession and stores it in the shared
        /// singleton under the JWT, so the token can later be mapped back to its gateway session.
        /// </summary>
        private void LinkUserTokenToVCenterAuthData(string token, string sessionId, string sessionUrl)
        {
            PluginUISession pluginSession = new PluginUISession()
            {
                sessionID = sessionId,
                endpoint = sessionUrl
            };

            Singleton<PluginUISessionsManager>.Instance.SetPluginSession(token, pluginSession);
        }

        /// <summary>
        /// Handle Renew token reuqest
        /// </summary>
        /// <returns>returns jwt token to authorize</returns>
        [HttpPost]
        [ProducesResponseType(201, Type = typeof(UserToken))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [Route("renew_token")]
        public IActionResult RenewToken()
        {
            // Without a current user token the method skips renewal and returns 400 at the end.
            var token = this.GetUserToken();
            if (!string.IsNullOrEmpty(token))
            {
                // .Result blocks the request thread and wraps any provider failure in an
                // AggregateException.
                var tokenString = _authorizationProvider.RenewTokenAsync(token).Result;
                if (string.IsNullOrEmpty(tokenString))
                {
                    return Unauthorized();
                }
                // Runs only after a successful renewal, so a failed renewal leaves the stored
                // session under the old token.
                Singleton<PluginUISessionsManager>.Instance.UpdateSessionToken(token, tokenString);
                // Answers 201 Created with an empty location rather than 200.
                return Created("", new UserToken{Token = "Bearer " + tokenString});
            }

            return BadRequest();
        }

        /// <summary>
        /// Handle Logout request
        /// </summary>
        [Authorize]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [Route("logout")]
        public IActionResult Logout()
        {
            var requestContext = this.GetRequestContext();
            // Logout always answers 200. Whether it succeeded is carried only in the
            // OperationResult body.
            if (_authorizationProvider.Logout(this.GetUserToken(), requestContext))
            {
                return Ok(OperationResult.SuccessStatus());
            }

            return Ok(OperationResult.FailedStatus());
        }

        /// <summary>
        /// Return information about current user
        /// </summary>
        [HttpGet]
        [Authorize]
        [ProducesResponseType(typeof(UserInfo), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [Route("whoami")]
        public IActionResult WhoAmI()
        {
            // A null user gives 404. Otherwise UserInfo exposes only the id, the name and the
            // first linked role.
            UserAccessData user = _accountService.GetCurrentUserInfo();
            if (user != null)
            {
                return Ok(new UserInfo(user));
            }

            return NotFound();
        }

        /// <summary>
        /// Updates User's password
        /// </summary>
        [HttpPut("change_password")]
        [ProducesResponseType(typeof(UserToken), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        [Obsolete]
        [Authorize]
        public async Task<IActionResult> UpdateUserPassword(
            [FromBody] ChangeUserPasswordParams changeUserPassword)
        {
            var token = this.GetUserToken();
            // The token is only checked for presence here. The password change itself works
            // through _sessionContext.
            if (!string.IsNullOrEmpty(token))
            {
                var tokenString =
                    await _authorizationProvider.ChangeUserPassword(_sessionContext,
                        changeUserPassword.OldPassword,
                        changeUserPassword.NewPassword);

                if (string.IsNullOrEmpty(tokenString))
                {
                    // A refused change still answers 200, with a failed status in the body rather
                    // than an error code.
                    return Ok(OperationResult.FailedStatus());
                }
                return Ok(new UserToken { Token = "Bearer " + tokenString });
            }

            return Unauthorized();
        }
    }
}
