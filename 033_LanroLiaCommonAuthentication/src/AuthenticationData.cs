/*
 * Wraps a DtoAuthenticationData and picks its authentication type from the constructor used: none,
 * basic login and password, CHAP, or mutual CHAP. The wrapped DTO is never handed out directly.
 * Read access goes through the properties, and GetDtoObject returns a separately built DTO.
 * Validate checks a login and password only when the type is Basic.
 */
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Configuration;
using System;

namespace LanroLia.Common.Authentication
{
    public sealed class AuthenticationData : IAuthenticationData
    {
        private DtoAuthenticationData _authData;

        public AuthenticationData()
        {
            _authData = new DtoAuthenticationData
            {
                AuthenticationType = EAuthenticationType.None
            };
        }

        /// <summary>
        /// A null source gives a DTO from the parameterless DTO constructor, with whatever
        /// authentication type that constructor sets; otherwise the DTO copy constructor is used on
        /// the source's internal DTO.
        /// </summary>
        public AuthenticationData(AuthenticationData copyInstance)
        {
            if (copyInstance == null)
            {
                _authData = new DtoAuthenticationData();
            }
            else
                _authData = new DtoAuthenticationData(copyInstance._authData);
        }

        public AuthenticationData(string login, string password)
        {
            _authData = new DtoAuthenticationData
            {
                AuthenticationType = EAuthenticationType.Basic,
                Login = login,
                Password = password,
            };
        }

        /// <summary>
        /// The type is None when the CHAP login or password is null or empty. It is MutualChap only
        /// when both mutual values are non-empty, and Chap otherwise. For example, ("u", "p", "m",
        /// "") gives Chap.
        /// </summary>
        public AuthenticationData(string chapLogin, string chapPassword, string mutualChapLogin, string mutualChapPassword)
        {
            _authData = new DtoAuthenticationData();
            if (string.IsNullOrEmpty(chapLogin) ||
                string.IsNullOrEmpty(chapPassword))
            {
                _authData.AuthenticationType = EAuthenticationType.None;
            }
            else
            {
                if (!string.IsNullOrEmpty(mutualChapLogin))
                {
                    _authData.AuthenticationType = !string.IsNullOrEmpty(mutualChapPassword) ?
                        EAuthenticationType.MutualChap :
                        EAuthenticationType.Chap;
                }
                else
                {
                    _authData.AuthenticationType = EAuthenticationType.Chap;
                }
                _authData.ChapLogin = chapLogin;
                _authData.ChapPassword = chapPassword;

                // Mutual credentials are stored only for MutualChap, so in the ("u", "p", "m", "")
                // case the mutual login "m" is dropped and MutualChapName stays at the DTO
                // default.
                if (_authData.AuthenticationType == EAuthenticationType.MutualChap)
                {
                    _authData.MChapName = mutualChapLogin;
                    _authData.MChapSecret = mutualChapPassword;
                }
            }
        }

        public AuthenticationData(DtoAuthenticationData dtoAuthData)
        {
            if (dtoAuthData != null)
            {
                _authData = dtoAuthData.Clone() as DtoAuthenticationData;
            }
            else
            {
                _authData = new DtoAuthenticationData();
            }
        }

        /// <summary>
        /// The object initializer replaces the DTO created by the parameterless constructor, so
        /// Login and Password come back as empty strings and not as the DTO defaults.
        /// </summary>
        public static AuthenticationData CreateAnonymous()
        {
            var authData = new AuthenticationData
            {
                _authData = new DtoAuthenticationData
                {
                    AuthenticationType = EAuthenticationType.None,
                    Login = "",
                    Password = "",
                }
            };
            return authData;
        }

        public string Login => _authData.Login;
        public string Password => _authData.Password;
        public string ChapLogin => _authData.ChapLogin;
        public string ChapPassword => _authData.ChapPassword;
        public string MutualChapName => _authData.MChapName;
        public string MutualChapPassword => _authData.MChapSecret;
        public EAuthenticationType AuthenticationType => _authData.AuthenticationType;

        /// <summary>
        /// Any type other than Basic returns false, even when the credentials would match. The
        /// comparison uses string.Equals, which is ordinal and case-sensitive.
        /// </summary>
        public bool Validate(string login, string password)
        {
            if (_authData.AuthenticationType != EAuthenticationType.Basic)
            {
                return false;
            }

            return _authData.Login.Equals(login) && _authData.Password.Equals(password);
        }

        /// <summary>
        /// Returns a DTO built by the DTO copy constructor, not the internal instance, so callers
        /// do not receive the object this class reads from.
        /// </summary>
        public DtoAuthenticationData GetDtoObject() => new DtoAuthenticationData(_authData);
    }
}
