/*
 * Optional paging and sort order for list requests.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoPaginationParams.
/// </summary>
[DataContract, Serializable]
public class PaginationParams
{
    /// <summary>
    /// All three are nullable, so an omitted key stays null and is not read as page 0 or Ascending.
    /// </summary>
    [DataMember(Name = "pageSize")]
    public int? PageSize { get; set; }

    [DataMember(Name = "pageNumber")]
    public int? PageNumber { get; set; }

    [DataMember(Name = "order")]
    public OrderType? Order { get; set; }
}
