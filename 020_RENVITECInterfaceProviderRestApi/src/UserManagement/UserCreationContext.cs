/*
 * Request body for creating a user: username and password are required and must not be null or
 * empty, while full name and email are optional.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations;
using LanroLia.Utils.JsonConverters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class UserCreationContext
    {
        /// <summary>
        /// Username and password must be present and non-empty on creation.
        /// </summary>
        [DisableNullOrEmptyValue]
        [DataMember(Name = "username", IsRequired = true)]
        public string Username { get; set; }

        /// <summary>
        /// Newtonsoft reads and writes this value through Base64PasswordConverter rather than as a
        /// plain string.
        /// </summary>
        [DisableNullOrEmptyValue]
        [JsonConverter(typeof(Base64PasswordConverter))]
        [DataMember(Name = "password", IsRequired = true)]
        public string Password { get; set; }

        /// <summary>
        /// Not required, so it may be missing or null.
        /// </summary>
        [DataMember(Name = "fullName")]
        public string FullName { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }
    }
#pragma warning restore SA1600
}
