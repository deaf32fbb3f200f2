/*
 * Request body that identifies, through the JSON field "name", the virtual volume to delete.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

[DataContract, Serializable]
public class VirtualVolumeDeleteParams
{
    [DataMember(Name = "name")] public string VirtualVolumeName { get; set; }
}
