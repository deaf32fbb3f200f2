using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage
{
    /// <summary>
    /// TotalUsed is kept apart from Sources, so it need not equal the sum of their Used values.
    /// </summary>
    public class DtoResourceUsageWidgetData : VSA.DTO.Widgets.DtoWidgetData
    {
        /// <summary>
        /// источники доступной памяти.
        /// </summary>
        public IEnumerable<DtoResourceSource> Sources { get; set; }
        /// <summary>
        /// Объем используемой памяти.
        /// </summary>
        public decimal TotalUsed { get; set; }
    }
}
