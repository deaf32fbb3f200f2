/*
 * Extends UserIdentity with full name, email and an optional creation time, which goes through
 * JsonDateTimeConverter. The inherited uid, name and originSystem members remain marked as
 * required.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations;
using LanroLia.Utils.JsonConverters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class User : UserIdentity
    {
        [DataMember(Name = "fullName")]
        public string FullName { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [JsonConverter(typeof(JsonDateTimeConverter))]
        [DataMember(Name = "creationTime")]
        public DateTime? CreationTime { get; set; }
    }
#pragma warning restore SA1600
}
