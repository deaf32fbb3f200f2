namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage
{
    /// <summary>
    /// One storage area on the resource usage widget. The units match TotalUsed in the parent data.
    /// </summary>
    public class DtoResourceSource
    {
        /// <summary>
        /// Наименование области хранения данных.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Используется.
        /// </summary>
        public decimal Used { get; set; }
        /// <summary>
        /// Свободно
        /// </summary>
        public decimal Free { get; set; }
        /// <summary>
        /// Общий размер области памяти(Используется + Свободно).
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// Зарезервировано.
        /// </summary>
        public decimal Reserved { get; set; }
    }
}
