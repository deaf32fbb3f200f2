/*
 * Holds the JSON reply of the vCenter plugin's session check, which the account provider reads to
 * decide whether a login succeeds. Status is written and read as its name, not its number.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AccountProvider.vCenter.Models
{
    [DataContract]
    public class VCenterSessionValidationResult
    {
        [DataMember(Name = "user")]
        public string User { get; set; }


        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "tokenExpirationTime")]
        public DateTime? TokenExpirationTimeUTC { get; set; }

        [DataMember(Name = "status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ESessionValidationStatus Status { get; set; } = ESessionValidationStatus.Ok;

        public VCenterSessionValidationResult()
        { }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ESessionValidationStatus
    {
        [EnumMember(Value = "Ok")]
        Ok = 1,
        [EnumMember(Value = "Failed")]
        Failed = 2,
        [EnumMember(Value = "Expired")]
        Expired = 3,
        [EnumMember(Value = "InvalidData")]
        InvalidData = 4,
        [EnumMember(Value = "NoPrivileges")]
        NoPrivileges = 5,
    }
}
