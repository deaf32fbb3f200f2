/*
 * One page of a larger result set, holding this page's items and the paging figures.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Common.DTO.Events
{
    public class DtoCollectionPage<T> : DtoList<T> where T : DtoBase
    {
        /// <summary>
        /// These values are set only by the four-argument constructor, so the parameterless one
        /// leaves all three at 0.
        /// </summary>
        public int PageSize { get; private set; }
        public int PageNumber { get; private set; }
        public int TotalRowCount { get; private set; }

        public DtoCollectionPage()
        {
        }

        public DtoCollectionPage(IEnumerable<T> Collection, int PageSize, int PageNumber, int TotalRowCount)
            : base(Collection)
        {
            this.PageSize = PageSize;
            this.PageNumber = PageNumber;
            this.TotalRowCount = TotalRowCount;
        }
    }
}
