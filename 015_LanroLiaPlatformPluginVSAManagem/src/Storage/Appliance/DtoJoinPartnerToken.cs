/*
 * Holds a join token and user name, both serialized data members that default to empty strings.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    [Serializable]
    public class DtoJoinPartnerToken : DtoBase
    {
        [DataMember] public string Token { get; set; } = string.Empty;
        [DataMember] public string Username { get; set; } = string.Empty;
    }
}
