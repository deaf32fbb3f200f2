/*
 * A plain pair of a name and a string value, both marked as data-contract members. The
 * parameterless constructor leaves both null; the other constructor sets both as given.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// A name and its string value.
/// </summary>
[DataContract]
public class DtoNamedParameter : DtoBase
{
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Value { get; set; }

    public DtoNamedParameter()
    {}

    public DtoNamedParameter(string name, string value)
    {
        Name = name;
        Value = value;
    }
}
