using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models
{
    /// <summary>
    /// Base model.
    /// </summary>
    [DataContract]
    public abstract class ModelBase
    {
    }
}
