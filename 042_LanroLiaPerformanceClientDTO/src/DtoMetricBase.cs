/*
 * Every metric gets a Timestamp from the non-generic base and typed Tags and Fields from the
 * generic one.
 */
using LanroLia.DTO;

namespace LanroLia.Performance.Client.DTO;

public abstract class DtoMetricBase : DtoBase
{
    public long Timestamp { get; set; }
}

public abstract class DtoMetricBase<TTags, TFields> : DtoMetricBase where TTags : DtoMetricTags where TFields : DtoMetricFields
{
    public TTags Tags { get; set; }
    public TFields Fields { get; set; }
}
