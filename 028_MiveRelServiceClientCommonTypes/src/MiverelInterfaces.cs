using MiveRel.Service.Client.Common.Types;

namespace MiveRel.Service.Client.Common.Types
{
    /// <summary>
    /// Describes synchronizedInterface objects from add device RESTful API
    /// </summary>
    public class MiverelInterfaces 
    {
        /// <summary>
        /// Interface kind for this entry; the enum's values are defined elsewhere.
        /// </summary>
        public SyncInterfaceType Type { get; set; }
        /// <summary>
        /// IP address of this interface, held as text.
        /// </summary>
        public string Ip { get; set; }
    }
}
