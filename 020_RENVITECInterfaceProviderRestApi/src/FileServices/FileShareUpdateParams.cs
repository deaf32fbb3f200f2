/*
 * Request to update an existing share, chosen by node id and uid, with nullable name, volume and
 * path fields; the NFS and SMB subclasses add access settings.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareUpdateParams.
/// </summary>
[DataContract, Serializable]
public class FileShareUpdateParams : ModelObject
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "fileShareUid")]
    public string FileShareUid { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    /// <summary>
    /// Nullable, so an update may be sent without a reservation code.
    /// </summary>
    [DataMember(Name = "reservationCode")]
    public string? ReservationCode { get; set; }

    [DataMember(Name = "fileShareName")]
    public string? FileShareName { get; set; }

    [DataMember(Name = "volumeName")]
    public string? VolumeName { get; set; }

    [DataMember(Name = "pathOnVolume")]
    public string? PathOnVolume { get; set; }
}
