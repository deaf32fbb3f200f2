using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoDatastore.
/// </summary>
[DataContract, Serializable]
public class DatastoreModel
{
}
