/*
 * Model holding a type string, serialized under the data-contract member name "type".
 */
using System.Runtime.Serialization;

namespace LanroLia.Library.Utils.Models;

[DataContract]
public class ModelTyped
{
    [DataMember(Name = "type")] public string ModelType { get; set; }
}
