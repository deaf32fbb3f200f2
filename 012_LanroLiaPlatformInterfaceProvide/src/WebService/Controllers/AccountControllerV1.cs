using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using System;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Login;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// <para>Тип контроллера: контроллер модуля.</para>
    /// <para>Описание: работа с аккаунтом - в версии 1.0 RestApi.</para>
    /// </summary>
    [ApiController]
    [Route("api/v{version:apiVersion}/account")]
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Tags("Account")]
    public class AccountControllerV1 : ControllerBase
    {
        private AuthorizationProvider _authorizationProvider;
        private SessionContext _sessionContext;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AccountControllerV1(AuthorizationProvider authorizationProvider,
                                   SessionContext sessionContext)
        {
            _authorizationProvider = authorizationProvider;
            _sessionContext = sessionContext;
        }

        /// <summary>
        /// <para>Метод:</para>
        /// <para>Вход пользователя в систему.</para>
        /// <para>URL:</para>
        /// <para>POST /api/v1/account/login</para>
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
        [AllowAnonymous]
        [HttpPost]
        [ProducesResponseType(200, Type = typeof(AuthTokensV1))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [Route("login")]
        public async Task<IActionResult> Login([FromBody] LoginParams model)
        {
            if (!ModelState.IsValid)
                return Unauthorized();

            var requestContext = _sessionContext.RequestContext;

            var authContext = await _authorizationProvider.LoginAsync(model, requestContext);
            // A failed authentication ends with 401, and the tokens are read only after this
            // check, so AuthTokens is only used for a successful login.
            if (!authContext.AuthenticationContext.Successfully)
                return Unauthorized();

            var tokens = authContext.AuthTokens;

            // The scheme prefix is added here so the client can put the value into an
            // Authorization header as it is; a token value abc becomes "Bearer abc". AuthTokensV1
            // carries no refresh token.
            var tokenAccess = new AuthTokensV1()
            {
                AccessToken = "Bearer " + tokens.AccessToken.Value
            };

            return Ok(tokenAccess);
        }
    }
}
