/*
 * Data contracts for the resource usage widget payload: a list of named sources, each with used,
 * free, total and reserved amounts as decimals, plus one overall used figure. The DataMember names
 * fix the camelCase JSON keys, so renaming a C# property leaves the wire format unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.REST_models.ResourceUsage
{
    /// <summary>
    /// Widget data type that WidgetConverter assigns for the cpuUsage, memoryUsage and storageUsage
    /// widgets alike.
    /// </summary>
    [DataContract]
    public class ResourceUsageWidgetData : WidgetData
    {
        /// <summary>
        /// Items.
        /// </summary>
        [DataMember(Name = "resourceSources")]
        public IEnumerable<ResourceSource> Sources { get; set; }

        /// <summary>
        /// Total used.
        /// </summary>
        [DataMember(Name = "totalUsed")]
        public decimal TotalUsed { get; set; }
    }

    /// <summary>
    /// One entry of resourceSources; no relation between used, free, reserved and total is checked
    /// here.
    /// </summary>
    [DataContract]
    public class ResourceSource
    {
        /// <summary>
        /// Name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Used.
        /// </summary>
        [DataMember(Name = "used")]
        public decimal Used { get; set; }

        /// <summary>
        /// Free.
        /// </summary>
        [DataMember(Name = "free")]
        public decimal Free { get; set; }

        /// <summary>
        /// Total.
        /// </summary>
        [DataMember(Name = "total")]
        public decimal Total { get; set; }

        /// <summary>
        /// Reserved.
        /// </summary>
        [DataMember(Name = "reserved")]
        public decimal Reserved { get; set; }
    }
}
