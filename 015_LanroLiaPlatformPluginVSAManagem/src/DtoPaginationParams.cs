namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Параметры постраничной выборки.
    /// </summary>
    public class DtoPaginationParams
    {
        /// <summary>
        /// Размер страницы.
        /// </summary>
        public int? PageSize { get; set; }
        /// <summary>
        /// Номер страницы.
        /// </summary>
        public int? PageNumber { get; set; }
        /// <summary>
        /// Порядок сортировки.
        /// </summary>
        public DtoOrderType? Order { get; set; }
    }
}
