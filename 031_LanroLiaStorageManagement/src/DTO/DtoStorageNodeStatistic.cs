/*
 * Declares three enums with explicit numeric values: appliance location, cache mode and CSV type.
 */
namespace LanroLia.Storage.Management.DTO
{
    public enum DtoApplianceTypeEnum
    {
        Remote = 0,
        Local = 1
    }

    public enum DtoCacheMode
    {
        NONE = 0,
        WB = 1,
        WT = 2
    }

    public enum DtoCsvType
    {
        CLASSIC = 0,
        MIVEREL = 1
    }
}
