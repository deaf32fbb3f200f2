/*
 * Authenticates users for the REST layer. It maps API login parameters onto sign-in data, runs the
 * authorization service's synchronous login on a thread-pool task, and validates login permissions
 * for each successful sign-in. Continuations attached to the returned task raise UserLogin and
 * write audit entries through the event log, with separate reporting for password logins, token
 * logins and vCenter SSO sessions. Token renewal validates permissions again for the renewed
 * identity, and logout writes a logged-off entry when the service reports success. Every public
 * method except the user-by-token and user-by-id lookups first checks the flag that the
 * constructor sets.
 */
using AccountProvider.vCenter.Common;
using NLog;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Services;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UserManagement.DTO;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Login;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Events;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Common.Command;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class AuthorizationProvider
    {
        #region Fields

        private readonly Logger _logger = LogManager.GetLogger("Authorization");

        private IAuthorizationService _authService;
        private ILoginPermissionsValidatorService _loginPermissionsValidator;
        private EventLog _eventLogger;

        /// <summary>
        /// Set only at the end of the constructor; the guarded public methods throw
        /// InvalidOperationException while it is false.
        /// </summary>
        private bool _isInitialized;

        #endregion

        #region Public Events

        /// <summary>
        /// Starts with a no-op handler, so the event always has a subscriber. It is raised only
        /// from the password and token login continuations after successful authentication, not
        /// from SSO logins or token renewal.
        /// </summary>
        public event Action<IUserIdentity> UserLogin = user => { };

        #endregion

        #region Constructor

        public AuthorizationProvider(EventLog eventLogger, IAuthorizationService authorizationService, ILoginPermissionsValidatorService loginPermissionsValidatorService)
        {
            _authService = authorizationService;
            _loginPermissionsValidator = loginPermissionsValidatorService;

            _logger.Debug("Initialization authorization provider.");

            _eventLogger = eventLogger;

            _isInitialized = true;

            _logger.Debug("Initialization authorization provider was completed.");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the login task itself, not its continuation, so a caller can observe the result
        /// before UserLogin and the audit entry have run. An exception thrown by Login, including
        /// one from permission validation, faults the returned task.
        /// </summary>
        public Task<SignInContext> LoginAsync(RENVITEC.InterfaceProvider.Rest.Api.Models.Login.LoginParams loginParams, RequestContext requestContext)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("AuthorizationProvider isn't initialized");
            }

            var signInData = new LanroLia.Common.SignInManagement.Dto.LoginParams()
            {
                Username = loginParams.UserName,
                Password = loginParams.Password,
                Token = loginParams.Token,
                OriginSystem = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "windows" : "linux",
                Autologin = loginParams.Autologin
            };
            // Task.Run moves the synchronous service login and the permission check off the
            // caller's thread.
            var returnSignInTask = Task.Run(() => Login(signInData));

            returnSignInTask.ConfigureAwait(true);
            // The continuation has no TaskContinuationOptions, so it runs for completed, faulted
            // and cancelled tasks alike, and the handlers tell the cases apart.
            returnSignInTask.ContinueWith(p =>
            {

                // A request that carries a token is not audited. It only raises UserLogin on
                // success.
                if (IsEventsAllowed(loginParams))
                {
                    HandleLoginCompletionWithEvents(p, requestContext, loginParams);
                }
                else
                {
                    HandleLoginCompletionWithoutEvents(p);
                }

            });

            return returnSignInTask;
        }

        /// <summary>
        /// Builds SSO sign-in data from the vCenter plugin session URL and id and runs it through
        /// the same Login path. Unlike LoginAsync, every outcome is audited, because no token check
        /// is involved.
        /// </summary>
        public Task<SignInContext> LoginSSO(string pluginSessionId, string pluginSessionUrl, RequestContext requestContext)
        {
            _logger.Info("Authorize SSO");

            if (!_isInitialized)
            {
                throw new InvalidOperationException("Authorization provider isn't initialized");
            }

            var authData = VCenterAuthDataCreator.Create(pluginSessionUrl, pluginSessionId);

            var loginParams = new LanroLia.Common.SignInManagement.Dto.LoginParams()
            {
                OriginSystem = authData.OriginSystem,
                SSOData = authData.SSOData.LoginData
            };
            // Goes through Login, so SSO logins also run HandleSuccessfullyLogin and its
            // permission validation.
            var returnSignInTask = Task.Run(() => Login(loginParams));

            returnSignInTask.ContinueWith(p =>
            {
                // Result is read only when the login task completed with a result; a faulted or
                // cancelled task goes to the failure branch below.
                var signInContext = p.Status == TaskStatus.RanToCompletion ? p.Result : null;
                if (p.Status == TaskStatus.RanToCompletion)
                {
                    // A non-null access token value counts as success here. The
                    // AuthenticationContext.Successfully flag that IsAuthenticationSuccessfully
                    // also requires is not checked.
                    if (signInContext?.AuthTokens != null && signInContext?.AuthTokens.AccessToken?.Value != null)
                    {
                        ReportVCenterLogin(signInContext?.AuthenticationContext?.UserContext, requestContext, pluginSessionId, pluginSessionUrl);
                    }
                    else if (signInContext.AuthenticationContext?.UserContext != null)
                    {
                        // No token was issued, but the service resolved a user, so the failure is
                        // recorded under that user's name.
                        ReportVCenterLoginKnownUserCrash(signInContext?.AuthenticationContext?.UserContext, requestContext, pluginSessionId, pluginSessionUrl);
                    }
                    else
                    {
                        // Neither a token nor a user was produced, so the plugin session id serves
                        // as the entity name.
                        ReportVCenterLoginUnknownUserCrash(pluginSessionId, pluginSessionUrl, requestContext);
                    }
                }
                else
                {
                    // A faulted or cancelled login task has no result to inspect, so the session
                    // is reported as an unknown user.
                    ReportVCenterLoginUnknownUserCrash(pluginSessionId, pluginSessionUrl, requestContext);
                }
            });

            return returnSignInTask;
        }

        /// <summary>
        /// Reports the login event when login completed successfully.
        /// </summary>
        private void ReportSuccessfullyLoginEvent(SignInContext loginContext, RequestContext requestContext)
        {
            // Dereferences AuthenticationContext and UserContext without null checks. Callers
            // reach this only after IsAuthenticationSuccessfully has already read
            // AuthenticationContext.
            _logger.Info($"User '{loginContext.AuthenticationContext.UserContext.Name}' was successfully logged on. " +
                         $"[Client IP: '{requestContext.ClientIpAddress}', User agent: '{requestContext.ClientAgent}']");

            WriteEvent(EEventCode.UserLoggedIn, "USER_LOGGED_IN", loginContext.AuthenticationContext?.UserContext?.Name,
                loginContext.AuthenticationContext?.UserContext,
                $"User '{loginContext.AuthenticationContext?.UserContext?.Name}' was successfully logged on");
        }

        /// <summary>
        /// Reports the login event when login is failed.
        /// </summary>
        private void ReportFailedLoginEvent(RENVITEC.InterfaceProvider.Rest.Api.Models.Login.LoginParams loginParams, RequestContext requestContext)
        {
            // No identity exists for a failed login, so only the user name from the request is
            // logged. WriteEvent then receives no user, which leaves the entity id empty.
            _logger.Info($"User '{loginParams?.UserName}' failed to log on. " +
                         $"[Client IP: '{requestContext?.ClientIpAddress}', User agent: '{requestContext?.ClientAgent}']");

            WriteEvent(EEventCode.AuthenticationFailed, "AUTHENTICATION_FAILED", loginParams?.UserName,
                message: $"User '{loginParams?.UserName}' failed to log on");
        }


        /// <summary>
        /// The plugin session id takes the place of a user name both in the log line and as the
        /// event's entity name.
        /// </summary>
        private void ReportVCenterLoginUnknownUserCrash(string pluginSessionId, string pluginSessionUrl, RequestContext requestContext)
        {
            _logger.Info($"SSO session '{pluginSessionId}' failed to log on. " +
                 $"[Client IP: '{requestContext?.ClientIpAddress}', User agent: '{requestContext?.ClientAgent}, SSO sessoinUrl: {pluginSessionUrl}']");

            WriteEvent(EEventCode.AuthenticationFailed, "AUTHENTICATION_FAILED", pluginSessionId,
                message: $"vCenter user with session '{pluginSessionId}' failed to log on");

        }

        /// <summary>
        /// Records a failed SSO login for a user the service resolved but gave no access token. The
        /// user is not passed to WriteEvent, so the entity id stays empty.
        /// </summary>
        private void ReportVCenterLoginKnownUserCrash(IUserIdentity user, RequestContext requestContext, string pluginSessionId, string pluginSessionUrl)
        {
            _logger.Info($"SSO session '{pluginSessionId}' failed to log on. " +
                 $"[User: '{user?.Name}', Client IP: '{requestContext?.ClientIpAddress}', User agent: '{requestContext?.ClientAgent}, SSO sessoinUrl: {pluginSessionUrl}']");

            WriteEvent(EEventCode.AuthenticationFailed, "AUTHENTICATION_FAILED",
                 user?.Name,
                message: $"vCenter user '{user?.Name}' failed to log on");
        }

        /// <summary>
        /// Unlike the failure reports, this passes the identity on, so the event's session and
        /// entity id carry the user's data.
        /// </summary>
        private void ReportVCenterLogin(IUserIdentity user, RequestContext requestContext, string pluginSessionId, string pluginSessionUrl)
        {
            _logger.Info($"VCenter user '{user?.Name}' was successfully logged on. " +
                $"[Client IP: '{requestContext?.ClientIpAddress}', User agent: '{requestContext?.ClientAgent}', SSO sessionId: {pluginSessionId}, SSO sessionUrl: {pluginSessionUrl}]");

            WriteEvent(EEventCode.UserLoggedIn, "USER_LOGGED_IN", user?.Name, user,
                $"User '{user?.Name}' was successfully logged on");
        }

        /// <summary>
        /// Returns null when the service issues no renewed token or no user matches the new access
        /// token. Permission validation runs before the tokens are returned, and if it throws, the
        /// exception propagates to the caller.
        /// </summary>
        public async Task<RENVITEC.InterfaceProvider.Rest.Api.Models.Login.AuthTokens> RenewTokenAsync(RenewTokenParams renewTokenParams)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("AuthorizationProvider isn't initialized");
            }

            var renewToken = await _authService.RenewJwtAsync(renewTokenParams.RefreshToken);

            if (renewToken == null)
            {
                return null;
            }
            
            // The lookup uses the raw access token value, before the "Bearer " prefix is added
            // below.
            var user = _authService.GetUserIdentityByToken(renewToken.AccessToken.Value);

            if (user == null)
            {
                _logger.Warn("User by access token not found");
                return null;
            }

            HandleSuccessfullyLogin(user);

            // Only the access token gets the scheme prefix: a value "abc" becomes "Bearer abc".
            // The refresh token is passed through and may be null.
            return new RENVITEC.InterfaceProvider.Rest.Api.Models.Login.AuthTokens
            {
                AccessToken = "Bearer " + renewToken.AccessToken.Value,
                RefreshToken = renewToken.RefreshToken?.Value
            };
        }

        public async Task<bool> LogoutAsync(string token, RequestContext requestContext)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("AuthorizationProvider isn't initialized");
            }

            // The user is resolved before the token is handed to the logout call, so the name used
            // for logging comes from this earlier lookup. A null token throws
            // NullReferenceException from Trim.
            var user = GetUserInfoByToken(token);

            var result = await _authService.LogoutAsync(token);

            if (result)
            {
                var userName = user?.Name;
                _logger.Info($"User '{userName}' was logged of. " +
                             $"[Client IP: '{requestContext.ClientIpAddress}', User agent: '{requestContext.ClientAgent}']");

                // No identity is passed, so the entry's session has no user and its entity id is
                // empty. Only the name identifies who logged off.
                WriteEvent(EEventCode.UserLoggedOff, "USER_LOGGED_OFF", userName, null,
                    $"User '{userName}' was logged off");
            }

            return result;
        }

        /// <summary>
        /// Gets the User Info by token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>The User with specified token.</returns>
        public DtoUserAccess GetUserInfoByToken(string token)
        {
            // Trims surrounding whitespace before the lookup. This method does not check the
            // initialized flag.
            return _authService.FindUserByToken(token.Trim());
        }

        /// <summary>
        ///  Gets the User Info by Id.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>The User with specified Id. Or null if nothing.</returns>
        [Obsolete]
        public DtoUser GetUserInfoById(string userId)
        {
            // Returns the first user whose Uid equals userId, or null if none matches. It does not
            // check the initialized flag.
            return _authService.GetUsers().FirstOrDefault(p => p.Uid.Equals(userId));
        }

        /// <summary>
        ///  Gets the Users.
        /// </summary>
        /// <returns>The Users.</returns>
        [Obsolete]
        public IQueryable<DtoUser> GetUsers()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("AuthorizationProvider isn't initialized");
            }

            return _authService.GetUsers();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Wraps the optional identity in a SessionContext, whose User is null when no identity is
        /// given. It describes the user as the event's entity, with an empty id when no identity is
        /// given, and writes the entry at Information severity.
        /// </summary>
        private void WriteEvent(EEventCode eventCode,
            string actionTypeKey,
            string username,
            IUserIdentity user = null,
            string message = null)
        {
            SessionContext session = new SessionContext(user);

            VSACommandMetadata.EntityDescriptor entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = user?.Id ?? string.Empty,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = username
            };

            ICommandMetadata metadata = CreateMetadata(session, actionTypeKey, entity);
            _eventLogger.WriteEntry(eventCode, metadata, LanroLia.Common.DTO.Events.ELogEventSeverity.Information, message);
        }

        private ICommandMetadata CreateMetadata(SessionContext sessionContext, string actionTypeKey, VSACommandMetadata.EntityDescriptor entity)
        {
            // The type_info value is derived from the action key, so "USER_LOGGED_IN" and
            // "AUTHENTICATION_FAILED" each map to their own action type.
            var metadataParams = new System.Collections.Generic.Dictionary<string, string>
            {
                { "action_type", actionTypeKey },
                { "entity_id", entity.EntityId},
                { "entity_type_info", NamesManager.GetPropertyNameKey(entity.EntityTypeInfo)},
                { "entity_name", entity.EntityName},
                { "type_info", VSACommandMetadataActionsInfo.GetActionType(actionTypeKey) }
            };

            CommandMetadata metadata = CommandMetadata.CreateMetadata(metadataParams, sessionContext, true);

            return metadata;
        }

        private static bool IsAuthenticationSuccessfully(SignInContext signInContext)
        {
            // Both the service's success flag and a non-empty access token are required.
            // AuthenticationContext is assumed non-null.
            return signInContext.AuthenticationContext.Successfully && !string.IsNullOrEmpty(signInContext.AuthTokens?.AccessToken?.Value);
        }

        /// <summary>
        /// Permission validation runs inside the login task. If ValidateLoginPermissions throws,
        /// the task faults, and the LoginAsync continuation sees a status other than
        /// RanToCompletion and reports a failed login.
        /// </summary>
        private SignInContext Login(LanroLia.Common.SignInManagement.Dto.LoginParams signInData)
        {
            var loginContext = _authService.Login(signInData);

            if (IsAuthenticationSuccessfully(loginContext))
            {
                _logger.Debug($"The user '{loginContext.AuthenticationContext.UserContext}' has correct credentials.");
                HandleSuccessfullyLogin(loginContext.AuthenticationContext.UserContext);
            }

            return loginContext;
        }

        private void HandleSuccessfullyLogin(IUserIdentity userIdentity)
        {
            _logger.Debug($"Validation login permissions... [User: {userIdentity.Name}]");
            _loginPermissionsValidator.ValidateLoginPermissions(userIdentity);

            _logger.Debug($"Validation login permissions successfully. [User: {userIdentity.Name}]");
        }

        /// <summary>
        /// An empty or null token means a credential login, which is the only kind audited.
        /// </summary>
        private bool IsEventsAllowed(RENVITEC.InterfaceProvider.Rest.Api.Models.Login.LoginParams loginParams)
        {
            return string.IsNullOrEmpty(loginParams.Token);
        }

        /// <summary>
        /// In a continuation the antecedent task has already finished, so the Running and
        /// WaitingForActivation exclusion leaves Faulted and Canceled. Both report a failed login
        /// under the request's user name.
        /// </summary>
        private void HandleLoginCompletionWithEvents(Task<SignInContext> signInTask, RequestContext requestContext, RENVITEC.InterfaceProvider.Rest.Api.Models.Login.LoginParams loginParams)
        {
            if (signInTask.Status == TaskStatus.RanToCompletion)
            {
                var loginContext = signInTask.Result;
                if (IsAuthenticationSuccessfully(loginContext))
                {
                    UserLogin?.Invoke(loginContext.AuthenticationContext.UserContext);

                    ReportSuccessfullyLoginEvent(loginContext, requestContext);
                }
                else
                {
                    ReportFailedLoginEvent(loginParams, requestContext);
                }
            }
            else if (!(signInTask.Status == TaskStatus.Running || signInTask.Status == TaskStatus.WaitingForActivation))
            {
                ReportFailedLoginEvent(loginParams, requestContext);
            }
        }

        /// <summary>
        /// Token logins only notify UserLogin subscribers on success. Failures and faults are not
        /// reported.
        /// </summary>
        private void HandleLoginCompletionWithoutEvents(Task<SignInContext> signInTask)
        {
            if (signInTask.Status == TaskStatus.RanToCompletion)
            {
                var loginContext = signInTask.Result;
                if (IsAuthenticationSuccessfully(loginContext))
                {
                    UserLogin?.Invoke(loginContext.AuthenticationContext.UserContext);
                }
            }
        }
        #endregion
    }
}
