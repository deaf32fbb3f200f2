using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// The single widget model
    /// </summary>
    [DataContract]
    [JsonConverter(typeof(LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.WidgetConverter))]
    public class Widget : LanroLia.Common.Data.Model.ModelObject
    {
        /// <inheritdoc />
        [Required]
        [DataMember(Name = "name")]
        public override string Name { get; set; }

        /// <summary>
        /// A state of the widget
        /// </summary>
        [Required]
        [DataMember(Name = "state")]
        public StateEnum State { get; set; }

        /// <summary>
        /// Id of the container
        /// </summary>
        [DataMember(Name = "containerId")]
        public string ContainerId { get; set; }

        /// <summary>
        /// Data contained in the widget.
        /// </summary>
        [DataMember(Name = "data")]
        public WidgetData Data { get; set; }
    }
}
