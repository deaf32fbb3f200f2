using System.Collections.Generic;
using System.Runtime.Serialization;
using Log = LanroLia.Common.Log;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// Collection of widgets
    /// </summary>
    public sealed class WidgetCollection : ModelCollection<Widget>
    {
        /// <inheritdoc />
        [DataMember(Name = "entities")]
        public override List<Widget> Members { get; set; }
    }
}
