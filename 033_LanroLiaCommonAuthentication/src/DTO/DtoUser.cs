/*
 * User record shared by the account providers and the runtime user store. It also serves as an
 * IIdentity through its Name, AuthenticationType and IsAuthenticated properties. Only members
 * marked DataMember take part in data-contract serialization, so the password hash, normalized
 * name, email-confirmation flag and authentication state are left out of it.
 */
using LanroLia.DTO;
using System;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace LanroLia.Common.Authentication.DTO
{
    [DataContract]
    public class DtoUser : DtoBase, IIdentity
    {
        public override string Uid => Id.ToString();

        [DataMember(Name = "userName")]
        public virtual string UserName { get; set; }
        [DataMember(Name = "email")]
        public virtual string Email { get; set; }
        public virtual bool EmailConfirmed { get; set; }
        public virtual string PasswordHash { get; set; }
        public string NormalizedUserName { get; set; }
        public string AuthenticationType { get; set; }
        public bool IsAuthenticated { get; set; }

        [DataMember(Name = "id")]
        public virtual string Id { get; set; } = Guid.NewGuid().ToString();
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "description")]
        public string Description { get; set; }
        [DataMember(Name = "domain_name")]
        public string DomainName { get => Environment.UserDomainName; private set { } }

        public DtoUser() : base()
        {
            
        }

        /// <summary>
        /// Copies every settable property and passes the source Uid to the base. DomainName is not
        /// copied because it is always read from the environment.
        /// </summary>
        protected DtoUser(DtoUser user):base(user.Uid)
        {
            Id = user.Id;
            UserName = user.UserName;
            Email = user.Email;
            EmailConfirmed = user.EmailConfirmed;
            PasswordHash = user.PasswordHash;
            NormalizedUserName = user.NormalizedUserName;
            AuthenticationType = user.AuthenticationType;
            IsAuthenticated = user.IsAuthenticated;
            Name = user.Name;
            Description = user.Description;
        }
    }
}
