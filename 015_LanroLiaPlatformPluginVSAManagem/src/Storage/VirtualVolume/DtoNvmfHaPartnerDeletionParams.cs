/*
 * Identifies the HA partner to delete by its Nqn string, serialized as a data member.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume
{
    [DataContract]
    public class DtoNvmfHaPartnerDeletionParams
    {
        [DataMember]
        public string Nqn  { get; set; }
    }
}
