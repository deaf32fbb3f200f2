/*
 * Asks for a number of tapes of one LTO generation. Both values are plain ints, and this type
 * applies no range check.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoAddVTLTapeParams.
/// </summary>
[DataContract, Serializable]
public class AddVTLTapeParams
{
    [DataMember(Name = "lTOGeneration")]
    public int LTOGeneration { get; set; }

    [DataMember(Name = "numberOfTapes")]
    public int NumberOfTapes { get; set; }
}
