namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes
{
    /// <summary>
    /// Атрибут интервала обновления данных в MEMStorage, в секундах
    /// </summary>
    public class StubChangeDataIntervalAttribute : System.Attribute
    {
        /// <summary>
        /// Zero, the default, is stored as given; this class attaches no meaning of its own to it.
        /// </summary>
        public int IntervalDataUpdatingSeconds { get; set; }

        public StubChangeDataIntervalAttribute(int intervalDataUpdatingSeconds = 0)
        {
            IntervalDataUpdatingSeconds = intervalDataUpdatingSeconds;
        }
    }
}
