/*
 * Defines the detailed outcome codes exchanged as JSON. Each member travels as its EnumMember text
 * rather than as its number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage {
  /// <summary>
  /// StringEnumConverter writes and reads the EnumMember texts in Newtonsoft, and DataContract with
  /// EnumMember gives DataContractSerializer the same texts.
  /// </summary>
  [DataContract]
  [JsonConverter( typeof( StringEnumConverter ) )]
  public enum DetailedResult {
    /// <summary>
    /// Member order fixes the underlying integers, with Success as 0, so inserting a member shifts
    /// every later number wherever the number rather than the text is kept.
    /// </summary>
    [EnumMember( Value = "success" )]
    Success,
    [EnumMember( Value = "unknown" )]
    Unknown,
    /// <summary>
    /// The member name LicenseExpirated differs from its JSON text, "licenseExpired". Clients match
    /// on the text.
    /// </summary>
    [EnumMember( Value = "licenseExpired" )]
    LicenseExpirated,
    [EnumMember( Value = "trialAfterPaidProhibited" )]
    TrialAfterPaidProhibited,
    [EnumMember( Value = "licenseTypeInvalid" )]
    LicenseTypeInvalid,
    [EnumMember( Value = "licenseServiceUnreachable" )]
    LicenseServiceUnreachable,
    [EnumMember( Value = "miveRelVirtualSANUnreachable" )]
    MiveRelVirtualSANUnreachable,
    [EnumMember( Value = "expiredAndPrevTrialDetected" )]
    ExpiredAndPrevTrialDetected,
    [EnumMember( Value = "validateFileLicenseError" )]
    ValidateFileLicenseError,
    [EnumMember( Value = "freeAfterTrialDetected" )]
    FreeAfterTrialDetected,
    /// <summary>
    /// Renaming a member leaves the wire form unchanged while its EnumMember text stays, but
    /// changing the text breaks clients.
    /// </summary>
    [EnumMember( Value = "wrongPlatformLicenseForKvmVm" )]
    WrongPlatformLicenseForKvmVm
  }
}
