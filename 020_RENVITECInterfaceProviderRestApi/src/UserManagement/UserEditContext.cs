/*
 * Request body for editing a user. Only userIdentity is required, both by data-annotation
 * validation and by the data contract; the other fields are null when omitted.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations;
using LanroLia.Utils.JsonConverters;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class UserEditContext
    {
        /// <summary>
        /// The Required attribute fails validation with this message when the identity is null.
        /// </summary>
        [Required(ErrorMessage = "The 'userIdentity' property is empty.")]
        [DataMember(Name = "userIdentity", IsRequired = true)]
        public UserIdentity UserIdentity { get; set; }

        [DataMember(Name = "username")]
        public string Username { get; set; }

        /// <summary>
        /// Read and written through Base64PasswordConverter rather than as a plain JSON string.
        /// </summary>
        [JsonConverter(typeof(Base64PasswordConverter))]
        [DataMember(Name = "newPassword")]
        public string NewPassword { get; set; }

        [DataMember(Name = "fullName")]
        public string FullName { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }
    }
#pragma warning restore SA1600
}
