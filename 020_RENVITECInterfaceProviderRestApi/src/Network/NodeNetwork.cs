/*
 * Groups a node's network adapters under the node network's name and status. The adapters list
 * holds full NetworkAdapter objects and stays null until it is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

[DataContract]
public class NodeNetwork : ModelObject
{
    #region Autoproperties

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "status")]
    public NodeNetworkStatus Status { get; set; }

    [DataMember(Name = "adapters")]
    public List<NetworkAdapter> Adapters { get; set; }

    #endregion
}
