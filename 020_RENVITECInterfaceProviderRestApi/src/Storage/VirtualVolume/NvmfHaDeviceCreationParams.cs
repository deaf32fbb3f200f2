/*
 * Describes an NVMF HA device from both of its sides. The top-level fields give the serial number,
 * device names and NvmfHaDeviceIdentity once. LocalCreationConfig and PartnerCreationConfig each
 * carry one node's HaNvmfPartnerCreationConfig.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoNvmfHaDeviceCreationParams.
/// </summary>
[DataContract, Serializable]
public class NvmfHaDeviceCreationParams
{
    [DataMember(Name = "serialNumber")]
    public string SerialNumber { get; set; }

    [DataMember(Name = "bDevAioName")]
    public string BDevAioName { get; set; }

    [DataMember(Name = "haDeviceName")]
    public string HaDeviceName { get; set; }

    /// <summary>
    /// These integer HA node numbers are separate from the string NodeId values inside the two
    /// creation configs.
    /// </summary>
    [DataMember(Name = "localHaNodeId")]
    public int LocalHaNodeId { get; set; }

    [DataMember(Name = "partnerHaNodeId")]
    public int PartnerHaNodeId { get; set; }

    [DataMember(Name = "deviceIdentity")]
    public NvmfHaDeviceIdentity DeviceIdentity { get; set; }

    [DataMember(Name = "localCreationConfig")]
    public HaNvmfPartnerCreationConfig LocalCreationConfig { get; set; }

    [DataMember(Name = "partnerCreationConfig")]
    public HaNvmfPartnerCreationConfig PartnerCreationConfig { get; set; }
}
