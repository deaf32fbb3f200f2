/*
 * Extends the shared account model with the fields the Identity store needs: a password hash, a
 * normalized name and domain data. Two instances are equal when their Id strings match, and the
 * hash code also follows Id. This lets dictionaries keyed by User find entries across separate
 * copies of the same account.
 */
using System.Runtime.Serialization;

namespace AccountProvider.Windows
{
    using Models;

    internal class User : AccountProvider.Models.User
    {

        /// <summary>
        /// Copies every Identity-related property, so a clone compares equal to the source and
        /// hashes the same way.
        /// </summary>
        protected User(User user) : this(user.Id, user.UserName, user.OriginSystem)
        {
            EmailConfirmed = user.EmailConfirmed;
            PasswordHash = user.PasswordHash;
            NormalizedUserName = user.NormalizedUserName;
            IsAuthenticated = user.IsAuthenticated;
            DomainName = user.DomainName;
            Description = user.Description;
        }

        public User(string externalId, string name, string originName) : base(externalId, name, originName)
        {
        }

        [DataMember(Name = "id")]
        public new string Id => base.Id;

        [DataMember(Name = "userName")]
        public virtual string UserName => base.Name;


        [DataMember(Name = "domainUserName")]
        public string DomainUserName => !string.IsNullOrEmpty(DomainName)
            ? UserName + "@" + DomainName
            : UserName;

        public virtual bool EmailConfirmed { get; set; }

        [DataMember(Name = "passwordHash")] public virtual string PasswordHash { get; set; }

        public string NormalizedUserName { get; set; }

        public bool IsAuthenticated { get; set; }

        [DataMember(Name="description")] public string Description { get; set; }

        [DataMember(Name = "domainName")] public string DomainName { get; set; }

        public override bool Equals(object obj)
        {
            var user = obj as User;
            if (user == null)
                return false;
            // Compares only the Id strings, by ordinal comparison, and ignores every other
            // property.
            return user.Id == Id;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
