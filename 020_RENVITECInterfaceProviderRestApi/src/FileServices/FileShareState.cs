/*
 * Lifecycle states of a file share, sent by name; Active is 0, so an unset state reads as Active.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareState.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum FileShareState
{
    Active=0,
    Creating,
    Missing,
    Incomplete,
    FailedToCreate,
    FailedToImport,
    Unmanaged
}
