/*
 * Carries a command's display name on top of the shared model base.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class CommandMetadata : ModelObject
    {
        [DataMember]
        public string DisplayName { get; set; }
    }
}
