/*
 * Request body carrying every pool to create, each as a CreationPoolParamsModel in one list.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// REST form of DtoCreationPoolsParams.
/// </summary>
[DataContract, Serializable]
public class CreationPoolsParamsModel
{
    /// <summary>
    /// Without a "pools" key in the JSON, Pools stays null rather than an empty list.
    /// </summary>
    [DataMember(Name = "pools")]
    public List<CreationPoolParamsModel> Pools { get; set; }
}
