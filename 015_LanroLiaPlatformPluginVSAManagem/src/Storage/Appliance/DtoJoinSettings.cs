/*
 * Join settings carrying only a certificate string, serialized as a data member.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    [Serializable]
    public class DtoJoinSettings : DtoBase
    {
        [DataMember] public string Certificate { get; set; }
    }
}
