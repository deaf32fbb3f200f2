/*
 * Reports the result of validating a vCenter session: the user, a description, an optional UTC
 * token expiry and a status that defaults to Ok.
 */
using System;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DTO.VCenterPlugin {
    [DataContract]
    public class VCenterSessionValidationResult {
        [DataMember(Name = "user")] public string User { get; set; }
        [DataMember(Name = "description")] public string Description { get; set; }
        [DataMember(Name = "tokenExpirationTime")] public DateTime? TokenExpirationTimeUTC { get; set; }
        /// <summary>
        /// Converters for both Newtonsoft and System.Text.Json are attached, so the status is
        /// written as its enum name with either serializer.
        /// </summary>
        [DataMember(Name = "status")] [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))] [JsonConverter(typeof(JsonStringEnumConverter))] public ESessionValidationStatus Status { get; set; } = ESessionValidationStatus.Ok;
    }
}
