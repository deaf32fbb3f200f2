/*
 * Data contract for a version split into major, minor and build parts, each kept as a string
 * instead of a number.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance
{
    [DataContract]
    public class Version
    {
        [DataMember] public string Major { get; set; }
        [DataMember] public string Minor { get; set; }
        [DataMember] public string Build { get; set; }
    }
}
