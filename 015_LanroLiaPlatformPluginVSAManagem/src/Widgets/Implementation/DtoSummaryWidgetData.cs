using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation
{
    /// <summary>
    /// Data of the summary widget; every field is reported for the local appliance.
    /// </summary>
    public class DtoSummaryWidgetData : VSA.DTO.Widgets.DtoWidgetData
    {
        /// <summary>
        /// Наименование хоста.
        /// </summary>
        public string ApplianceHostname { get; set; }
        /// <summary>
        /// Тип и версия ОС.
        /// </summary>
        public string OperatingSystem { get; set; }
        /// <summary>
        /// Тип и версия SDS стека.
        /// </summary>
        public string SdsStack { get; set; }
        /// <summary>
        /// Описание лицензии.
        /// </summary>
        public string LicenseDescription { get; set; }
        /// <summary>
        /// Непрерывная работа скомпилированного компонента.
        /// </summary>
        public TimeSpan Uptime { get; set; }
        /// <summary>
        /// Версия продукта.
        /// </summary>
        public string ProductVersion { get; set; }
    }
}
