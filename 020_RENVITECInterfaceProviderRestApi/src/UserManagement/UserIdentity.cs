/*
 * Identifies a user by uid, name and origin system, and implements both IUserIdentity and
 * IUserIdentity<string>. All three DataMembers are IsRequired, so Json.NET rejects JSON that lacks
 * any of them.
 */
using System.Runtime.Serialization;
using UserManagement.DTO;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class UserIdentity : IUserIdentity, IUserIdentity<string>
    {
        [DataMember(Name = "uid", IsRequired = true)]
        public string Id { get; set; }

        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Name = "originSystem", IsRequired = true)]
        public string OriginSystem { get; set; }
    }
#pragma warning restore SA1600
}
