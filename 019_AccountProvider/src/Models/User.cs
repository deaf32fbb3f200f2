/*
 * Extends the string-keyed user identity with optional full name, email and domain.
 */
using UserManagement.DTO;

namespace AccountProvider.Models
{
    public class User : UserIdentity
    {
        public string? FullName { get; set; }

        public string? Email { get; set; }

        public string? Domain { get; set; }

        public User(string id, string name, string originName) : base(id, name, originName)
        {
        }

        /// <summary>
        /// Casts the given identity to IUserIdentity&lt;string&gt; to copy its id, name and origin,
        /// then sets Domain. An identity without that interface makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public User(IUserIdentity user, string domain) : this(((IUserIdentity<string>)user).Id, ((IUserIdentity<string>)user).Name, ((IUserIdentity<string>)user).OriginSystem) => Domain = domain;
    }
}
