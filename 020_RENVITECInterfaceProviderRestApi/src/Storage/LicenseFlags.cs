/*
 * One allow flag per licensed feature, each its own JSON key.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoLicenseFlags.
/// </summary>
[DataContract, Serializable]
public class LicenseFlags
{
    /// <summary>
    /// Boolean is the same type as bool, so every flag reads false unless it is set.
    /// </summary>
    [DataMember(Name = "fileServicesAllowed")]
    public Boolean FileServicesAllowed { get; set; }

    [DataMember(Name = "vcenterPluginAllowed")]
    public Boolean VcenterPluginAllowed { get; set; }

    [DataMember(Name = "backupRepoAllowed")]
    public Boolean BackupRepoAllowed { get; set; }

    /// <summary>
    /// The key is "swVsanfAllowed"; Newtonsoft maps JSON keys by the DataMember name, so the C#
    /// name can change without changing the key.
    /// </summary>
    [DataMember(Name = "swVsanfAllowed")]
    public Boolean SwVsanfAllowed { get; set; }

    [DataMember(Name = "spdkNvmfAllowed")]
    public Boolean SpdkNvmfAllowed { get; set; }

    [DataMember(Name = "vtlAllowed")]
    public Boolean VtlAllowed { get; set; }

    /// <summary>
    /// Shown next to StorageNodeLicense.HaLicenseInstalled but carried as its own value.
    /// </summary>
    [DataMember(Name = "haAllowed")]
    public Boolean HaAllowed { get; set; }
}
