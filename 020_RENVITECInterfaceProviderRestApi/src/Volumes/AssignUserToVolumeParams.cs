/*
 * Request body for assigning a user to a volume on a node. It carries the user name and password,
 * whether the user should be created, and two SSH flags, setSSH and enableSSH, which are both
 * false when omitted.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

[DataContract, Serializable]
public class AssignUserToVolumeParams
{
    #region Autoproperties

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "createUser")]
    public bool CreateUser { get; set; }

    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    /// <summary>
    /// JSON conversion of the password goes through Base64PasswordConverter instead of the default
    /// string handling.
    /// </summary>
    [DataMember(Name = "userPassword")]
    [JsonConverter(typeof(Base64PasswordConverter))]
    public string UserPassword { get; set; }

    [DataMember(Name = "setSSH")]
    public bool SetSSH { get; set; }

    [DataMember(Name = "enableSSH")]
    public bool EnableSSH { get; set; }

    #endregion

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
