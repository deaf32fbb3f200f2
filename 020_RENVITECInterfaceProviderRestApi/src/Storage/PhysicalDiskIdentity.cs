/*
 * Names a disk by its diskName key, which must be present when deserializing or the serializer
 * rejects the input.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class PhysicalDiskIdentity
    {
        [DataMember(Name = "diskName", IsRequired = true)]
        public string Name { get; set; }
    }
}
