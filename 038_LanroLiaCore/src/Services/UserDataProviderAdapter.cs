using AccountProvider;
using AccountProvider.Models;

using LanroLia.Common.Authentication.DTO;

using System.Collections.Generic;
using System.Linq;

using UserManagement.DTO;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// Represents a user data provider adapter that converts users to DTO objects.
    /// </summary>
    /// <seealso cref="AccountProvider.IUserDataProvider" />

    public class UserDataProviderAdapter : IUserDataProvider<DtoUserIdentity>
    {
        private IUserDataProvider _identityDataProvider;

        public UserDataProviderAdapter(IUserDataProvider identityDataProvider)
        {
            this._identityDataProvider = identityDataProvider;
        }

        #region Implementation of IUserDataProvider<DtoUserIdentity>
        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="originSystem">The origin system.</param>
        /// <returns></returns>
        public DtoUserIdentity GetUser(string userName, string originSystem)
        {
            // A null from the wrapped provider is passed through as null instead of being
            // converted.
            var IdentityUser = _identityDataProvider.GetUser(userName, originSystem);

            return IdentityUser == null ? null : ConvertUserToDto(IdentityUser);
        }
        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <returns></returns>
        public DtoUserIdentity GetUser(IUserIdentity userIdentity)
        {
            var IdentityUser = _identityDataProvider.GetUser(userIdentity);

            return IdentityUser == null ? null : ConvertUserToDto(IdentityUser);
        }

        /// <summary>
        /// The projection is lazy, so the wrapped provider's users are converted each time the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<DtoUserIdentity> GetUsers()
        {
            return _identityDataProvider.GetUsers().Select(p=>ConvertUserToDto(p));
        }

        /// <summary>
        /// OriginSystem is carried into AuthenticationType; the other copied fields keep their
        /// names.
        /// </summary>
        private DtoUserIdentity ConvertUserToDto(User user)
        {
            return new DtoUserIdentity()
            {
                Id = user.Id,
                Name = user.Name,
                AuthenticationType = user.OriginSystem,
                Email = user.Email,
                FullName = user.FullName
            };
        }
        #endregion
    }
}
