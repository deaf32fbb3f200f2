/*
 * Identifies an NVMF HA device by a ushort device id, which is limited to 0 through 65535, and a
 * UUID carried as a string.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoNvmfHaDeviceIdentity.
/// </summary>
[DataContract, Serializable]
public class NvmfHaDeviceIdentity
{
    [DataMember(Name = "deviceId")]
    public ushort DeviceId { get; set; }

    [DataMember(Name = "uuid")]
    public string Uuid { get; set; }
}
