using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models
{
    public class CommandMetadata : ModelObject
    {
        [DataMember]
        public string DisplayName { get; set; }
    }
}
