/*
 * Holds one page of a DtoList plus its page size, page number and total row count.
 */
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Events;

public class DtoCollectionPage<T,TDtoBaseUid> : DtoList<T,TDtoBaseUid> where T : DtoBase<TDtoBaseUid>
{
    public int PageSize { get; private set; }
    public int PageNumber { get; private set; }
    public int TotalRowCount { get; private set; }

    public DtoCollectionPage()
    {
    }
    
    /// <summary>
    /// Items go to the base DtoList; the three counts are stored as given, with no range check.
    /// </summary>
    public DtoCollectionPage(IEnumerable<T>? Collection, int PageSize, int PageNumber, int TotalRowCount): base(Collection)
    {
        this.PageSize = PageSize;
        this.PageNumber = PageNumber;
        this.TotalRowCount = TotalRowCount;
    }
}
