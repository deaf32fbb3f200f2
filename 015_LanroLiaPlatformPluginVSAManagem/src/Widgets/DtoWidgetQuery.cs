namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets
{
    /// <summary>
    /// Filter for the widget list request. With IncludeData false, Data is left empty and only the
    /// identity and state are returned.
    /// </summary>
    public class DtoWidgetQuery : LanroLia.DTO.DtoBase
    {
        /// <summary>
        /// Признак включения данных виджета в запрос.
        /// </summary>
        public bool IncludeData { get; set; }

        /// <summary>
        /// Признак фильтрации по идентификатору контейнера.
        /// </summary>
        /// <remarks>В случае установки данного флага результатом запроса всегда будет 0 или 1 элемент.</remarks>
        public bool FilterByContainerId { get; set; }

        /// <summary>
        /// Идентификатор контейнера.
        /// </summary>
        /// <remarks>В случае если <see cref="FilterByContainerId"/> - True, то в случае если ContainerId - null/Empty, эквивалентно запросу Container = "Root".</remarks>
        public string ContainerId { get; set; } = string.Empty;
    }
}
