/*
 * Answer to a compatibility check of a remote appliance: a result code plus facts about the node,
 * such as its version, raw capacity and pool and volume counts.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoApplianceCompability.
/// </summary>
[DataContract, Serializable]
public class ApplianceCompability
{
    /// <summary>
    /// Written as the enum name, for example "VersionMismatch", because ApplianceRequestEnum uses
    /// StringEnumConverter.
    /// </summary>
    [DataMember(Name = "result")]
    public ApplianceRequestEnum Result { get; set; }

    [DataMember(Name = "nodeName")]
    public string NodeName { get; set; }

    [DataMember(Name = "applianceVersion")]
    public string ApplianceVersion { get; set; }

    [DataMember(Name = "rawCapacityBytes")]
    public long RawCapacityBytes { get; set; }

    [DataMember(Name = "poolsCount")]
    public int PoolsCount { get; set; }

    [DataMember(Name = "volumesCount")]
    public int VolumesCount { get; set; }
}
