/*
 * Authenticates users by passing a vCenter session URL and id to a plugin REST endpoint and
 * mirroring the user it names into an in-memory ASP.NET Identity store. Authenticate reads the
 * endpoint from configuration, posts the session data, and maps the reply's status to a success or
 * failure context. For any reply that names a user, ReflectVCenterUser finds that user by name or
 * creates one with a random password and raises UserAdded. The SignInManager built in the
 * constructor, with RuntimeUserStore behind it, is where users are kept, and all lookups and
 * listings read from it.
 */
using AccountProvider.Models;
using AccountProvider.vCenter.Common;
using AccountProvider.vCenter.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Utils;
using LanroLia.Utils.Communication;
using RestClient = LanroLia.Utils.Communication.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AccountProvider.vCenter
{
    public class VCenterAccountProvider : IAccountProvider, IAccountProvider<AccountProvider.Models.User>, IUserDataProvider<AccountProvider.Models.User>, IAccountController<AccountProvider.Models.User>
    {
        #region Constants 

        /// <summary>
        /// Names under which the session URL and session id are sent with the validation request.
        /// </summary>
        private const string ApiGateway = "vmware-api-gateway-url";
        private const string ApiSessionId = "vmware-api-session-id";
        private const string API_VALIDATE_SESSION = "/api/v1/validateSession";

        #endregion

        #region Class variables

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private IConfigurationRoot _configProvider;
        private readonly SignInManager<Models.User> _signInManager;

        #endregion

        #region IAccountProvider Implementation

        #region Properties 

        public string OriginName => AccountProviderDescriptor.OriginSystem;

        #endregion

        #region Events 

        public event Action<UserAddedEventArgs> UserAdded;
        public event Action<UserChangedArgs<UserManagement.DTO.IUserIdentity>> UserChanged;
        public event Action<UserRemovedEventArgs> UserRemoved;

        #endregion

        #region Constructors 

        public VCenterAccountProvider(IConfigurationRoot configProvider)
        {
            // Builds the private Identity pipeline once per provider, so every lookup and creation
            // on this instance shares one user store.
            _signInManager = CreateSignInManager();
            _configProvider = configProvider;
        }

        #endregion

        #region Interface implementation method

        public UserAuthenticationContext Authenticate(IAuthenticationData authenticationData)
        {
            // Missing SSO data or login data ends here with a failed context, before any
            // configuration or network access.
            if (authenticationData.SSOData?.LoginData == null)
            {
                return new UserAuthenticationContext("Empty login data.");
            }

            VCenterAuthData vCenterAuthData = new VCenterAuthData(authenticationData.SSOData.LoginData);

            // Reads the Integration:VCenter:PluginEndpoint setting; a null configuration root
            // yields null, and a missing setting has a null Value.
            string pluginRestApiEndpoint = _configProvider?.GetSection("Integration")?.GetSection("VCenter")?.GetSection("PluginEndpoint")?.Value;

            if (string.IsNullOrEmpty(pluginRestApiEndpoint))
            {
                _logger.Warn("VCenter Endpoint is null or empty, check appsettings");

                return new UserAuthenticationContext("VCenter Endpoint is null or empty, check appsettings");
            }

            VCenterSessionValidationResult validationResponse;

            try
            {
                // The session id is logged only as "***" or "not set", never as its value.
                _logger.Info($"Validate vCenter session [request:'{pluginRestApiEndpoint}{API_VALIDATE_SESSION}', " +
                    $"apiEndpoint:'{ vCenterAuthData?.SessionUrl ?? "not set"}', apiSession:'{ (string.IsNullOrEmpty(vCenterAuthData?.SessionId) ? "not set" : "***") }']");

                // Posts to the endpoint plus /api/v1/validateSession, with the session URL and id
                // under the two names above, and deserializes the reply into
                // VCenterSessionValidationResult.
                validationResponse = RestClient.POST<VCenterSessionValidationResult>(pluginRestApiEndpoint,
                    API_VALIDATE_SESSION,
                    new System.Collections.Specialized.NameValueCollection
                    {
                        { ApiGateway, vCenterAuthData?.SessionUrl },
                        { ApiSessionId, vCenterAuthData?.SessionId },
                    });

            }
            catch (RestApiException e)
            {
                // REST-level errors and other exceptions give different failure messages, but both
                // end authentication with no user.
                _logger.Warn($"No valid configuration returned from vCenter plugin [Request:'{pluginRestApiEndpoint}{API_VALIDATE_SESSION}']. Error ('{e.Message}')");
                return new UserAuthenticationContext("No valid configuration returned from plugin SSO validation.");
            }
            catch (Exception e)
            {
                _logger.Warn($"Failed to validate vCenter session [Request:'{pluginRestApiEndpoint}{API_VALIDATE_SESSION}']. Error ('{e.Message}')");
                return new UserAuthenticationContext("SSO validation failed.");
            }

            _logger.Info($"VCenter session validation completed. [Status: '{validationResponse.Status}', User: '{validationResponse.User ?? ""}', " +
                   $"Description: '{validationResponse.Description}', ExpirationTime: '{validationResponse.TokenExpirationTimeUTC}']");

            if (validationResponse.Status != ESessionValidationStatus.Ok)
            {
                // A failed reply without a user name cannot be tied to anyone, so only a message
                // is returned.
                if (string.IsNullOrEmpty(validationResponse.User))
                {
                    return new UserAuthenticationContext("SSO validation failed.");
                }

                // A failed reply that names a user still looks up or creates the local user, and
                // returns it inside an unsuccessful context.
                AccountProvider.Models.User user = ReflectVCenterUser(validationResponse);

                return new UserAuthenticationContext(successfully: false, user, "SSO validation failed.");
            }

            AccountProvider.Models.User signInUser = ReflectVCenterUser(validationResponse);

            // Null means the user was not found and creating it through Identity failed.
            if (signInUser is null)
            {
                return new UserAuthenticationContext("Convert user data error.");
            }
            else
            {
                return new UserAuthenticationContext(signInUser);
            }
        }

        private AccountProvider.Models.User ReflectVCenterUser(VCenterSessionValidationResult validationResponse)
        {
            string username = ReformatUsername(validationResponse.User);

            AccountProvider.Models.User user = GetUserByName(username);

            if (user is null)
            {
                user = CreateVCenterReflectedUser(username);
            }

            return user;
        }

        private string ReformatUsername(string username)
        {
            // Splits on backslash and keeps the last part as the name: "CORP\jdoe" becomes
            // "jdoe@CORP", "jdoe" stays "jdoe", and "a\b\c" becomes "c@a", since only the first
            // and last parts are used. The result holds '@' rather than a backslash, and '@' is
            // among the characters Identity allows in user names by default.
            List<string> usernameParts = username.Split(@"\").ToList();

            string newUsername = usernameParts.LastOrDefault();

            if (usernameParts.Count > 1)
            {
                newUsername = newUsername + "@" + usernameParts.FirstOrDefault();
            }

            return newUsername;
        }

        private AccountProvider.Models.User CreateVCenterReflectedUser(string username)
        {
            // Creates the user with a new random GUID as its password, which is never returned or
            // passed in the UserAdded event; Email and FullName stay unset.
            return AddUserToInternalStore(new UserCreationContext()
            {
                Username = username,
                OriginSystem = this.OriginName,
                Password = Guid.NewGuid().ToString()
            });
        }

        public AccountProvider.Models.User GetUser(UserManagement.DTO.IUserIdentity user)
        {
            return GetUser(user.Name, user.OriginSystem);
        }

        public AccountProvider.Models.User GetUser(string userName, string originSystem)
        {
            // Users from other origin systems are rejected with ArgumentException rather than
            // looked up.
            if (originSystem != OriginName)
            {
                throw new ArgumentException($"Invalid user identity. " +
                    $"Expected user from '{OriginName}' account system, but current user identity use '{originSystem}' user.");
            }

            return GetUser(userName);
        }

        public AccountProvider.Models.User GetUser(string username)
        {
            return GetUserByName(username);
        }

        internal Models.User GetUserByName(string username)
        {
            // Matches Name exactly and case-sensitively, unlike RuntimeUserStore.FindByNameAsync,
            // which ignores case; the search runs over a snapshot of the store's list.
            return _signInManager.UserManager.Users.FirstOrDefault((p) => p.Name == username);
        }

        public IEnumerable<AccountProvider.Models.User> GetUsers()
        {
            // Returns the store's queryable over a copy of the list taken at this call.
            return _signInManager.UserManager.Users;
        }

        #endregion


        /// <summary>
        /// Builds a standalone service container for Identity instead of using the host's, and
        /// resolves SignInManager from its root provider.
        /// </summary>
        private SignInManager<Models.User> CreateSignInManager()
        {
            var services = new ServiceCollection();
            services
                .AddIdentityCore<Models.User>(o =>
                            {
                                // The relaxed password rules let the generated lowercase GUID
                                // password pass; under the default rules, RequireUppercase alone
                                // would reject it.
                                o.Password.RequireDigit = false;
                                o.Password.RequireLowercase = false;
                                o.Password.RequireUppercase = false;
                                o.Password.RequireNonAlphanumeric = false;
                                o.Password.RequiredLength = 1;
                            })
                .AddDefaultTokenProviders();
            services.AddAuthenticationCore();
            services.AddDataProtection();

            var builder = services.AddIdentityCore<Models.User>(options => { });
            // Plugs in RuntimeUserStore so that Identity's UserManager keeps users in memory;
            // AddSignInManager registers the SignInManager resolved below.
            builder.AddUserStore<RuntimeUserStore>();
            builder.AddSignInManager();
            var signInManager = services.BuildServiceProvider().GetService<SignInManager<Models.User>>();
            return signInManager;
        }

        private AccountProvider.Models.User AddUserToInternalStore(UserCreationContext creationContext)
        {
            // Blocks on the async creation; GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException.
            return AddUserToInternalStoreAsync(creationContext).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public bool RemoveUser(UserManagement.DTO.IUserIdentity user)
        {
            throw new NotSupportedException();
        }

        private async Task<AccountProvider.Models.User> AddUserToInternalStoreAsync(UserCreationContext creationContext)
        {
            _logger.Info($"Begin user creation... [Username = '{creationContext.Username}']");

            // The id comes from GuidHelper applied to the username with "internal" appended.
            string userUid = GuidHelper.GetGuid(creationContext.Username + "internal").ToString();

            Models.User user = new Models.User(externalId: userUid,
                    name: creationContext.Username,
                    originName: creationContext.OriginSystem)
            {
                Email = creationContext.Email,
                FullName = creationContext.FullName
            };

            // Identity's UserManager validates the user name and password, rejects a user name
            // that FindByNameAsync already finds, has the store record the hash and normalized
            // name, and then calls RuntimeUserStore.CreateAsync.
            IdentityResult ir = await _signInManager.UserManager.CreateAsync(user, creationContext.Password);

            if (!ir.Succeeded)
            {
                // Only the first error is logged; the null return makes ReflectVCenterUser return
                // null.
                string errDescription = ir.Errors.FirstOrDefault()?.Description;
                _logger?.Error($"Failed to register user '{user.Name}'. Error: {errDescription}");
                return null;
            }
            else
            {
                _logger.Info($"User creation success... [Username = '{user.Name}', Id = '{user.Id}']");
            }

            // The event fires only after the store holds the user, so handlers can look the user
            // up.
            RaiseUserAddedEvent(user);

            return user;
        }

        /// <inheritdoc />
        public AccountProvider.Models.User CreateUser(UserCreationContext creationContext)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ChangePassword(UserManagement.DTO.IUserIdentity user, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ChangePassword(UserManagement.DTO.IUserIdentity user, string newPassword)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ChangeUsername(UserManagement.DTO.IUserIdentity user, string newName, string password)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ChangeEmail(UserManagement.DTO.IUserIdentity user, string newEmail)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void ChangeFullName(UserManagement.DTO.IUserIdentity user, string newFullName)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Add Remove user API

        private void RaiseUserAddedEvent(Models.User user)
        {
            // Password is always null, so the generated password is not passed on to handlers.
            UserAddedEventArgs eventArgs = new UserAddedEventArgs()
            {
                User = user,
                Password = null
            };

            UserAdded?.Invoke(eventArgs);
        }

        #endregion
    }
}
