using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoHostMountInfo.
/// </summary>
[DataContract, Serializable]
public class HostMountInfoModel
{
}
