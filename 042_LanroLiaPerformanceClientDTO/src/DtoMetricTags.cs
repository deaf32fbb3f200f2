/*
 * Host and plugin name tags, used as they are by CPU and memory metrics and extended by other tag
 * classes.
 */
using LanroLia.DTO;
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public class DtoMetricTags : DtoBase
{   
    [AerospikePropertyName("host")]
    public string Host { get; set; }

    [AerospikePropertyName("plugin_name")]
    public string PluginName { get; set; }
}
