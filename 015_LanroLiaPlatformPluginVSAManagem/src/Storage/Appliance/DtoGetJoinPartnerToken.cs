/*
 * Requests a join token for the partner given by partnerId, serialized under that lowercase name.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    [Serializable]
    public class DtoGetJoinPartnerToken : DtoBase
    {
        [DataMember] public string partnerId { get; set; }
    }
}
