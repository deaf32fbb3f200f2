/*
 * Serves the version 2.0 account endpoints: password login, vCenter plugin SSO login, token
 * renewal, logout, current-user lookup and revocation of plugin SSO sessions. Login, SSO login and
 * logout pass the per-request RequestContext from SessionContext to AuthorizationProvider. Both
 * login paths answer with an AuthTokens body whose access token carries a "Bearer " prefix. SSO
 * login, and token renewal for requests carrying the vmware-api-session-id header, first run
 * ValidatePluginContext; any non-Valid status is turned into a 500 error by
 * FailedPluginValidation. A successful SSO login registers the console access token in the
 * PluginUISessionsManager singleton, the same object RevokeAllSSO calls.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using LanroLia.Utils;
using System;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Login;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// <para>Тип контроллера: контроллер модуля.</para>
    /// <para>Описание: работа с аккаунтом - в версии 2.0 RestApi.</para>
    /// </summary>
    [ApiController]
    [Route("api/v{version:apiVersion}/account")]
    [Produces("application/json")]
    [ApiVersion("2.0")]
    [Tags("Account")]
    public class AccountControllerV2 : ControllerBase
    {
        /// <summary>
        /// Result of ValidatePluginContext. Any value other than Valid stops SSO login, or plugin
        /// token renewal, with a 500 response.
        /// </summary>
        private enum PluginAuthContexValidationStatus
        {
            Valid = 0,
            PluginServiceUnavailable = 1,
            PluginNotInstalled = 2
        }

        /// <summary>
        /// Used only by WhoAmI to read the current user's data.
        /// </summary>
        private IAccountService _accountService;
        private AuthorizationProvider _authorizationProvider;
        private SessionContext _sessionContext;
        /// <summary>
        /// Consulted only by ValidatePluginContext to read the plugin's enabled flag and install
        /// status.
        /// </summary>
        private IVCenterPluginService _vCenterPluginService;
        /// <summary>
        /// Every use goes through ?., so a null logger only silences messages and never throws.
        /// </summary>
        private NLog.ILogger _logger = LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Constructor.
        /// </summary>
        public AccountControllerV2(IAccountService accountService,
                                   AuthorizationProvider authorizationProvider,
                                   SessionContext sessionContext,
                                   IVCenterPluginService vCenterPluginService)
        {
            _accountService = accountService;
            _authorizationProvider = authorizationProvider;
            _sessionContext = sessionContext;
            _vCenterPluginService = vCenterPluginService;

        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Вход пользователя в систему.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v2/account/login</para>
        /// <para>Параметры URL:</para>
        /// <para></para>
        /// <para>Параметры body:</para>
        /// <para>Объект LoginParams. </para>
        /// <para>Параметры ответа:</para>
        /// <para>200</para>
        /// <para>Объект AuthTokens.</para>
        /// <para>Параметры ошибки:</para>
        /// <para>400: Некорректные параметры.</para>
        /// <para>401: Ошибка авторизации.</para>
        /// </summary>
        /// <response code="200">Объект AuthTokens.</response>
        /// <response code="400">Некорректные параметры.</response>
        /// <response code="401">Ошибка авторизации.</response>
        /// <response code="403">Не валидный плагин.</response>
        [AllowAnonymous]
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(AuthTokens))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(403)]
        [Route("login")]
        public async Task<IActionResult> Login([FromBody] LoginParams model)
        {
            // A body that fails model validation gets 401 Unauthorized, the same response as bad
            // credentials.
            if (!ModelState.IsValid)
                return Unauthorized();

            var requestContext = _sessionContext.RequestContext;

            // Credentials are checked together with the current request context. The tokens are
            // only read after the Successfully check below.
            var authContext = await _authorizationProvider.LoginAsync(model, requestContext);
            if (!authContext.AuthenticationContext.Successfully)
                return Unauthorized();

            var tokens = authContext.AuthTokens;

            // For example, an access token value "abc" becomes "Bearer abc", ready to send as an
            // Authorization header. RefreshToken stays null when the provider returned no refresh
            // token.
            var tokenAccess = new AuthTokens()
            {
                AccessToken = "Bearer " + tokens.AccessToken.Value,
                RefreshToken = tokens.RefreshToken?.Value
            };

            return Ok(tokenAccess);
        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Вход пользователя в систему.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v2/account/loginSSO</para>
        /// <para>Параметры URL:</para>
        /// <para></para>
        /// <para>Параметры header:</para>
        /// <para> vmware-api-gateway-url</para>
        /// <para> vmware-api-session-id</para>
        /// <para>Параметры ответа:</para>
        /// <para>200</para>
        /// <para>Объект AuthTokens.</para>
        /// <para>Параметры ошибки:</para>
        /// <para>400: Некорректные параметры.</para>
        /// <para>401: Ошибка авторизации.</para>
        /// </summary>
        /// <response code="200">Объект AuthTokens.</response>
        /// <response code="400">Некорректные параметры.</response>
        /// <response code="401">Ошибка авторизации.</response>
        [AllowAnonymous]
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(AuthTokens))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [Route("loginSSO")]
        public IActionResult LoginSSO([FromHeader(Name = "vmware-api-gateway-url")] string url, [FromHeader(Name = "vmware-api-session-id")] string ssId)
        {
            _logger?.Info($"Login SSO ...");
            // Both vCenter headers are required. A null or empty value in either gives 400 before
            // any plugin check or authentication call.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(ssId))
            {
                // The session id is never written to the log, only "***" or "undefined". The
                // gateway URL is logged as received.
                _logger?.Info($"Invalid session parameters for SSO [apiSessionId:'{(string.IsNullOrEmpty(ssId) ? "undefined" : "***")}', apiGateway:'{url ?? "undefined"}']");
                return BadRequest();
            }

            var requestContext = _sessionContext.RequestContext;
            // The plugin state is checked before authenticating. A disabled or uninstalled plugin
            // therefore ends in a 500 error model, and no SSO login is attempted.
            var validationStatus = ValidatePluginContext();

            if (validationStatus != PluginAuthContexValidationStatus.Valid)
            {
                return FailedPluginValidation(validationStatus);
            }

            // The action is synchronous, so the asynchronous provider call is blocked on.
            // GetAwaiter().GetResult() rethrows the provider's own exception rather than an
            // AggregateException.
            var authContext = _authorizationProvider.LoginSSO(ssId, url, requestContext).GetAwaiter().GetResult();

            var tokens = authContext.AuthTokens;
            // Missing tokens or a failed authentication give 403 Forbid, not the 401 used by the
            // password login.
            if (tokens is null || !authContext.AuthenticationContext.Successfully)
            {
                _logger?.Warn("SSO not authorized");
                return Forbid();
            }
            _logger?.Info("SSO authorization completed");
            // Pairs the new console access token with the vCenter session id, the gateway URL and
            // the console session uid before the response is built. An empty token is only logged,
            // and the 200 response below is still returned.
            LinkUserTokenToVCenterAuthData(tokens.AccessToken.Value, ssId, url, authContext.SessionUid);

            var tokenModel = new AuthTokens()
            {
                AccessToken = "Bearer " + tokens.AccessToken.Value,
                RefreshToken = tokens.RefreshToken?.Value
            };

            return Ok(tokenModel);
        }


        /// <summary>
        /// <para>Метод:</para>
        /// <para>Отзыв всех сессий плагина, открытых через SSO.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v2/account/revokeSso</para>
        /// <para>Параметры ответа:</para>
        /// <para>200</para>
        /// </summary>
        /// <response code="200">Код 200.</response>
        [Authorize]
        [HttpPost]
        [ProducesResponseType(200)]
        [Route("revokeSso")]
        public void RevokeAllSSO()
        {
            // Delegates to the process-wide PluginUISessionsManager with the provider and the
            // current request context. A void action produces an empty 200 response.
            Singleton<PluginUISessionsManager>.Instance.RevokeAllSessions(_authorizationProvider, _sessionContext.RequestContext);
        }

        /// <summary>
        /// Stores a PluginUISession in the singleton manager, keyed by the console access token.
        /// Later lookups need that same token value without the "Bearer " prefix.
        /// </summary>
        private void LinkUserTokenToVCenterAuthData(string token, string vCenterSessionId, string sessionUrl, string consoleSessionUid)
        {
            if (string.IsNullOrEmpty(token))
            {
                _logger?.Error("Failed to link vCenter UI session with console access token! Error('Access token is null') ");
                return;
            }
            Singleton<PluginUISessionsManager>.Instance.SetPluginSession(token, new PluginUISession()
            {
                sessionID = vCenterSessionId,
                endpoint = sessionUrl,
                consoleSessionUid = consoleSessionUid
            });
            // The vCenter session id is masked, and only the endpoint and console session uid are
            // logged.
            _logger?.Info($"New plugin UI session created [vCenterSessionId:'***', " +
                $"vCenterEndpoint:'{sessionUrl}', consoleSessionUid:'{consoleSessionUid}']");
        }

        /// <summary>
        /// A request counts as coming from the plugin whenever the vmware-api-session-id header is
        /// present, whatever its value, even an empty one.
        /// </summary>
        private bool IsVCenterPluginRequest()
        {
            return Request.Headers.ContainsKey("vmware-api-session-id");
        }

        /// <summary>
        /// Returns PluginServiceUnavailable when the service reports the plugin disabled and
        /// PluginNotInstalled when its status is NotInstalled. A null PluginInfo passes the second
        /// check through ?. and yields Valid.
        /// </summary>
        private PluginAuthContexValidationStatus ValidatePluginContext()
        {
            try
            {
                var pluginInfo = _vCenterPluginService.TryGetPluginInfo();
                if (!pluginInfo.PluginEnabled)
                    return PluginAuthContexValidationStatus.PluginServiceUnavailable;

                if (pluginInfo.PluginInfo?.Status == EVCenterPluginStatus.NotInstalled)
                    return PluginAuthContexValidationStatus.PluginNotInstalled;
            }
            catch (Exception ex)
            {
                // An exception from the plugin service is only logged. Control then falls through
                // to Valid, so a failing check does not block login.
                _logger?.Error($"Failed to validate plugin context! Error ('{ex.Message}')");
            }

            return PluginAuthContexValidationStatus.Valid;
        }

        /// <summary>
        /// Both branches answer 500 with an ErrorModel. PluginNotInstalled gets its own error code.
        /// Every other status is logged and reported as PluginServiceUnavailable.
        /// </summary>
        private IActionResult FailedPluginValidation(PluginAuthContexValidationStatus status)
        {
            if (status == PluginAuthContexValidationStatus.PluginNotInstalled)
            {
                return StatusCode(500, new ErrorModel()
                {
                    ErrorCode = ErrorModel.ErrorCodeEnum.PluginNotInstalled,
                    Message = "No installed VCenter plugin found"
                });
            }
            else
            {
                _logger?.Error($"Plugin status validation '{status.ToString()}'");
                return StatusCode(500, new ErrorModel()
                {
                    ErrorCode = ErrorModel.ErrorCodeEnum.PluginServiceUnavailable,
                    Message = "VCenter plugin service is unavailable"
                });
            }
        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Обновление токена авторизации пользователя.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v2/account/renewToken</para>
        /// <para>Параметры URL:</para>
        /// <para></para>
        /// <para>Параметры body:</para>
        /// <para>Объект RenewTokenParams. </para>
        /// <para>Параметры ответа:</para>
        /// <para>201</para>
        /// <para>Объект AuthTokens.</para>
        /// <para>Параметры ошибки:</para>
        /// <para>400: Некорректные параметры.</para>
        /// <para>401: Ошибка авторизации.</para>
        /// </summary>
        /// <response code="201">Объект AuthTokens.</response>
        /// <response code="400">Некорректные параметры.</response>
        /// <response code="401">Ошибка авторизации.</response>
        [AllowAnonymous]
        [HttpPost]
        [ProducesResponseType(201, Type = typeof(AuthTokens))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [Route("renewToken")]
        [Route("renew_token")]
        public async Task<IActionResult> RenewTokenAsync(
            [FromBody]
            RenewTokenParams refreshTokenParams)
        {
            // A null body or an empty refresh token gives 400 without calling the provider.
            if (!string.IsNullOrEmpty(refreshTokenParams?.RefreshToken))
            {
                // Ordinary clients without the vCenter session header skip the plugin check
                // entirely.
                if (IsVCenterPluginRequest())
                {
                    var status = ValidatePluginContext();
                    if (status != PluginAuthContexValidationStatus.Valid)
                    {
                        return FailedPluginValidation(status);
                    }
                }

                var result = await _authorizationProvider.RenewTokenAsync(refreshTokenParams);

                // A null result means the renewal was refused and gives 401. Otherwise 201 is
                // returned with an empty location, and the provider's result is sent as-is,
                // without the "Bearer " prefix added on login.
                return (result == null) ? Unauthorized() as IActionResult : Created("", result) as IActionResult;
            }
            else
                return BadRequest();
        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Выход пользователя из системы.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v2/account/logout</para>
        /// <para>Параметры URL:</para>
        /// <para></para>
        /// <para>Параметры ответа:</para>
        /// <para>200</para>
        /// <para>Код 200</para>
        /// <para>Параметры ошибки:</para>
        /// <para>404: Объект не найден.</para>
        /// </summary>
        /// <response code="200">Код 200.</response>
        /// <response code="404">Объект не найден.</response>
        [Authorize]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [Route("logout")]
        public async Task<IActionResult> LogoutAsync()
        {
            var requestContext = _sessionContext.RequestContext;

            // The caller's token, read through the GetUserToken extension, is passed with the
            // request context so the provider can end that session.
            var result = await _authorizationProvider.LogoutAsync(this.GetUserToken(), requestContext);
            // Both outcomes return HTTP 200. Success or failure shows only in the OperationResult
            // body, so clients must inspect it.
            if (result)
            {
                return Ok(OperationResult.SuccessStatus());
            }
            else
            {
                return Ok(OperationResult.FailedStatus());
            }
        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Получение информации о текущем аккаунте.</para>
        /// <para>URL:</para>
        /// <para>GET /api/v2/account/whoAmI</para>
        /// <para>Параметры URL:</para>
        /// <para></para>
        /// <para>Параметры ответа:</para>
        /// <para>200</para>
        /// <para>UserInfoModel.</para>
        /// <para>Параметры ошибки:</para>
        /// <para>401: Ошибка авторизации.</para>
        /// <para>404: Объект не найден.</para>
        /// </summary>
        /// <response code="200">Объект UserInfoModel.</response>
        /// <response code="401">Ошибка авторизации.</response>
        /// <response code="404">Объект не найден.</response>
        [Authorize]
        [HttpGet]
        [ProducesResponseType(typeof(UserInfo), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [Route("whoAmI")]
        public IActionResult WhoAmI()
        {
            // The service resolves the current user itself, with no argument passed. A null result
            // gives 404; otherwise the data is wrapped in UserInfo.
            var accessData = _accountService.GetCurrentUserInfo();
            return (accessData != null) ? Ok(new UserInfo(accessData)) : NotFound() as IActionResult;
        }
    }
}
