namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes
{
    /// <summary>
    /// Атрибут свойства класса модели.
    /// Указывает, что свойства класса, помеченное атрибутом необходимо изменять динамически при получении через запросы
    /// </summary>
    public class StubParameterAttribute : System.Attribute
    {
        public double MinBoundary { get; set; }

        public double MaxBoundary { get; set; }

        public double DeviationPercent { get; set; }

        /// <summary>
        /// Defaults give a range from zero to double.MaxValue with a 10 percent deviation; this
        /// class does not check that the minimum is below the maximum.
        /// </summary>
        public StubParameterAttribute(double minBoundary = 0, double maxBoundary = double.MaxValue, double deviationPercent = 10)
        {
            MinBoundary = minBoundary;
            MaxBoundary = maxBoundary;
            DeviationPercent = deviationPercent;
        }
    }
}
