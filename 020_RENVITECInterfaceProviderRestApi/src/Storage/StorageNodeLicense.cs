/*
 * Reports the license state of a storage node: mode and install flags, identity strings, counts,
 * capacity limits, feature flags and the license type.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoLicenseInfo.
/// </summary>
[DataContract, Serializable]
public class StorageNodeLicense
{
    /// <summary>
    /// A bool, so it reads false unless it is set.
    /// </summary>
    [DataMember(Name = "licenseEvalMode")]
    public bool LicenseEvalMode { get; set; }

    [DataMember(Name = "isLicenseManagerActive")]
    public bool IsLicenseManagerActive { get; set; }

    [DataMember(Name = "licenseInstalled")]
    public bool LicenseInstalled { get; set; }

    /// <summary>
    /// Kept apart from LicenseInstalled, so the general license and the HA license can differ.
    /// </summary>
    [DataMember(Name = "haLicenseInstalled")]
    public bool HaLicenseInstalled { get; set; }

    /// <summary>
    /// The JSON key is exactly "licenseID", with ID in capitals, and "machineID" is written the
    /// same way; the keys are case-sensitive for any client that matches them exactly.
    /// </summary>
    [DataMember(Name = "licenseID")]
    public string LicenseID { get; set; }

    /// <summary>
    /// With ServersPerLicense, a plain count as an int.
    /// </summary>
    [DataMember(Name = "activeLicenseCount")]
    public int ActiveLicenseCount { get; set; }

    [DataMember(Name = "serversPerLicense")]
    public int ServersPerLicense { get; set; }

    /// <summary>
    /// Nullable, so a license with no expiry can carry null instead of a placeholder date.
    /// </summary>
    [DataMember(Name = "expirationDate")]
    public DateTime? ExpirationDate { get; set; }

    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    [DataMember(Name = "organization")]
    public string Organization { get; set; }

    [DataMember(Name = "machineID")]
    public string MachineID { get; set; }

    /// <summary>
    /// An int count of days.
    /// </summary>
    [DataMember(Name = "trialDaysLeft")]
    public int TrialDaysLeft { get; set; }

    /// <summary>
    /// Bytes in a long; for example 1 TiB is 1099511627776, which is beyond the int range.
    /// </summary>
    [DataMember(Name = "maxStorageCapacityBytes")]
    public long MaxStorageCapacityBytes { get; set; }

    /// <summary>
    /// Same unit as MaxStorageCapacityBytes, so the two values can be compared directly.
    /// </summary>
    [DataMember(Name = "usedStorageCapacityBytes")]
    public long UsedStorageCapacityBytes { get; set; }

    /// <summary>
    /// Nested object with one allow flag per feature.
    /// </summary>
    [DataMember(Name = "flags")]
    public LicenseFlags Flags { get; set; }

    /// <summary>
    /// Held as one string and not as a list, and UnlimitedPlugins is also one string.
    /// </summary>
    [DataMember(Name = "licensedPlugins")]
    public string LicensedPlugins { get; set; }

    /// <summary>
    /// LicenseType is an enum, while LicenseTypeNumber carries a separate int.
    /// </summary>
    [DataMember(Name = "licenseType")]
    public GeneralLicenseType LicenseType { get; set; }

    [DataMember(Name = "unlimitedPlugins")]
    public string UnlimitedPlugins { get; set; }

    [DataMember(Name = "productName")]
    public string ProductName { get; set; }

    [DataMember(Name = "licenseName")]
    public string LicenseName { get; set; }

    [DataMember(Name = "licenseTypeNumber")]
    public int LicenseTypeNumber { get; set; }

    [DataMember(Name = "standaloneLimited")]
    public bool StandaloneLimited { get; set; }

    /// <summary>
    /// The JSON key is "hALimited", with this exact casing.
    /// </summary>
    [DataMember(Name = "hALimited")]
    public bool HALimited { get; set; }
}
