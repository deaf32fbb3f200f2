using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Common.InterfaceProvider.Rest.Model
{
    /// <summary>
    /// Root object of a REST service: its name (ModelObject.Name) and protocol version.
    /// </summary>
    [DataContract]
    public class ModelServiceRoot : ModelObject
    {
        [DataMember(Name = "protocol_version")]
        public string ProtocolVersion { get; set; }
    }
}
