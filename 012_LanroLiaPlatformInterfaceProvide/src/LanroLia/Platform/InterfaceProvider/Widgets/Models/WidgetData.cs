using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// The widget data that is contained in the widget.
    /// </summary>
    [DataContract]
    public class WidgetData
    {
    }
}
