/*
 * Result of a datastore-create validation: a status, an error text and the host concerned.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoDatastoreCreateValidation.
/// </summary>
[DataContract, Serializable]
public class DatastoreCreateValidationModel
{
    /// <summary>
    /// Written as the enum name; an unset value is SUCCESSFUL (0).
    /// </summary>
    [DataMember(Name = "status")]
    public EGetPrecreateDatastoreResult Status { get; set; }

    [DataMember(Name = "errorMessage")]
    public string ErrorMessage { get; set; }

    [DataMember(Name = "host")]
    public HostInfo Host { get; set; }
}
