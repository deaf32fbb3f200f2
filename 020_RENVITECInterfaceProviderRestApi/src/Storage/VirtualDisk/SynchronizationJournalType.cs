/*
 * Lists the synchronization journal kinds. JSON carries the member name, such as "DiskContinuous",
 * rather than the number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoSynchronizationJournalType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SynchronizationJournalType
{
    Ram = 0,
    DiskFailure = 1,
    DiskContinuous = 2
}
