using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// A model object with only an id and a name.
/// </summary>
[DataContract, Serializable]
public class ShortModelObject
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }
}

/// <summary>
/// The status code a final-state operation ended with (DtoFinalState).
/// </summary>
[DataContract, Serializable]
public class CodeResult : ShortModelObject
{
    [DataMember(Name = "statusCode")]
    public int StatusCode { get; set; }
}
