using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

/// <summary>
/// Models the availability status types. The status type reflects the current availability of 
/// the mothership services and the result of the last requested operation in case of errors.
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum AvailabilityStatusType
{
    /// <summary>
    /// The request was completed without errors and 
    /// all requested operations were completed successfully.
    /// </summary>
    [EnumMember(Value = "success")] Success = 0,

    /// <summary>
    /// Failure.
    /// </summary>
    [EnumMember(Value = "general_error")] GeneralError = 1,

    /// <summary>
    /// The request is accepted but the operation cannot be scheduled or
    /// completed immediately, so it cannot be confirmed whether it will succeed or not. 
    /// </summary>
    [EnumMember(Value = "pending")] Pending = 2,

    /// <summary>
    /// One or more parameters are missing or have an invalid value.
    /// </summary>
    [EnumMember(Value = "invalid_parameter")]
    InvalidParameter = 3,

    /// <summary>
    /// The provided credentials are invalid.
    /// </summary>
    [EnumMember(Value = "invalid_credentials")]
    InvalidCredentials = 4,

    /// <summary>
    /// Connection error.
    /// </summary>
    [EnumMember(Value = "connection_error")]
    ConnectionError = 5,
}
