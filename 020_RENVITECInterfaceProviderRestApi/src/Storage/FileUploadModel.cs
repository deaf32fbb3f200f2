/*
 * Wraps an uploaded file as a stream together with its length and content type.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoFileUpload.
/// </summary>
[DataContract, Serializable]
public class FileUploadModel
{
    /// <summary>
    /// Nullable, so a length that is not known can stay null instead of 0.
    /// </summary>
    [DataMember(Name = "contentLength")]
    public long? ContentLength { get; set; }

    /// <summary>
    /// Holds a reference to the content stream, not a copy of the bytes.
    /// </summary>
    [DataMember(Name = "body")]
    public Stream Body { get; set; }

    /// <summary>
    /// Content type text that goes with Body.
    /// </summary>
    [DataMember(Name = "contentType")]
    public string ContentType { get; set; }
}
