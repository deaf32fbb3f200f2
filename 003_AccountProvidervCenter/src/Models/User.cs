/*
 * Adapts the shared account user model for the in-memory identity store: it re-exposes Id and Name
 * as Id and UserName and adds the password hash, normalized name, domain and description that
 * ASP.NET Identity and serialization read. Equality and hashing go by Id alone, so two instances
 * with the same Id count as one user wherever they are compared or used as dictionary keys.
 */
using AccountProvider.Models;
using Microsoft.AspNetCore.Identity;
using System;
using System.Runtime.Serialization;

namespace AccountProvider.vCenter.Models
{
    internal class User : AccountProvider.Models.User
    {
        #region Properties

        [DataMember(Name = "id")]
        public string Id => base.Id;

        [DataMember(Name = "userName")]
        public virtual string UserName => Name;
        [DataMember(Name = "domainUserName")]
        public string DomainUserName => !string.IsNullOrEmpty(DomainName) ? UserName + "@" + DomainName : UserName;


        public virtual bool EmailConfirmed { get; set; }
        [DataMember(Name = "passwordHash")]
        public virtual string PasswordHash { get; set; }

        public string NormalizedUserName { get; set; }

        public bool IsAuthenticated { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
        [DataMember(Name = "domainName")]
        public string DomainName { get; set; }

        #endregion


        #region Constructos

        public User(string externalId, string name, string originName) : base(externalId, name, originName)
        {
        }

        /// <summary>
        /// Copies every extra field of another user and takes its origin through the UserIdentity
        /// view.
        /// </summary>
        protected User(User user) : this(user.Id, user.UserName, (user as UserIdentity).OriginSystem)
        {
            EmailConfirmed = user.EmailConfirmed;
            PasswordHash = user.PasswordHash;
            NormalizedUserName = user.NormalizedUserName;

            IsAuthenticated = user.IsAuthenticated;
            DomainName = user.DomainName;
            Description = user.Description;
        }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            User other = obj as User;
            if (other is null)
                return false;
            return other.Id == Id;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        #endregion
    }
}
