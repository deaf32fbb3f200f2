/*
 * Adds the ID of the adapter being changed to the inherited adapter settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

[Serializable]
[DataContract]
public class NetworkAdapterIdentitySettings : NetworkAdapterSettings
{
    #region Autoproperties

    public string AdapterId { get; set; }

    #endregion
}
