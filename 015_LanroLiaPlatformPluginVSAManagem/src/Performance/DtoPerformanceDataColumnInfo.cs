namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Performance
{
    /// <summary>
    /// One column of <see cref="DtoNodePerformance.Data"/>: its metric name, index in each record,
    /// context, node and value range.
    /// </summary>
    public class DtoPerformanceDataColumnInfo
    {
        public string Name;

        public int DataIndex;

        public string Context = "";

        public string Node = "";

        public DtoPerformanceValuesRange ValuesRange = new DtoPerformanceValuesRange();
    }
}
