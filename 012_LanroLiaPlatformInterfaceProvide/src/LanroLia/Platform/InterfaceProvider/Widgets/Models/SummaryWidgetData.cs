using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// Summary widget data
    /// </summary>
    [DataContract]
    public class SummaryWidgetData : WidgetData
    {
        /// <summary>
        /// Appliance hostname
        /// </summary>
        [DataMember(Name = "hostName")]
        public string ApplianceHostname { get; set; }

        /// <summary>
        /// Appliance operating system
        /// </summary>
        [DataMember(Name = "operatingSystem")]
        public string OperatingSystem { get; set; }

        /// <summary>
        /// SDS stack build
        /// </summary>
        [DataMember(Name = "sdsStack")]
        public string SdsStack { get; set; }

        /// <summary>
        /// Product version
        /// </summary>
        [DataMember(Name = "productVersion")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// License description.
        /// </summary>
        [DataMember(Name = "license")]
        public string LicenseDescription { get; set; }

        /// <summary>
        /// VSA uptime.
        /// </summary>
        [JsonConverter(typeof(LanroLia.Utils.JsonConverters.JsonTimeSpanConverter))]
        [DataMember(Name = "uptime")]
        public TimeSpan Uptime { get; set; }
    }
}
