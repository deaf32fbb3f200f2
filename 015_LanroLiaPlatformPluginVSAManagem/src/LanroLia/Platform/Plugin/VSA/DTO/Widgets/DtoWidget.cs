using System;

namespace LanroLia.Platform.Plugin.VSA.DTO.Widgets
{
    /// <summary>
    /// Структура данных виджета.
    /// </summary>
    public class DtoWidget : LanroLia.DTO.DtoBase
    {
        /// <summary>
        /// Наименование виджета (в случае если виджет не является виджетом контейнера, то равен <see cref="Type"/>). Кодовое значение.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Lifecycle state of the widget, kept next to its identity so that a query without data
        /// can still report it.
        /// </summary>
        public EWidgetState State { get; set; }
        /// <summary>
        /// Идентификатор(GUID) контейнера, на котором расположен виджет(если виджет расположен не в контейнере, то идентификатором является "Root")
        /// </summary>
        public string ContainerId { get; set; }
        /// <summary>
        /// Stays null when the query asks for no data; concrete widgets carry subclasses of
        /// DtoWidgetData here.
        /// </summary>
        public DtoWidgetData Data { get; set; }
    }

    /// <summary>
    /// Содержит информацию по данным виджета.
    /// </summary>
    public class DtoWidgetData : LanroLia.DTO.DtoBase { }
}
