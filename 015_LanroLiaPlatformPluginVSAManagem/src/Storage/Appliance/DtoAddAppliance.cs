/*
 * Request to add an appliance by IP, with a user name, certificate and SSH public key, each marked
 * as a data member.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    [Serializable]
    public class DtoAddAppliance : DtoBase
    {
        [DataMember] public string Ip { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Certificate { get; set; }
        [DataMember] public string SShPublicKey { get; set; }
    }
}
