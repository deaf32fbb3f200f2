/*
 * Enumerations for virtual tape library shelves, write protection and tape generations. EnumMember
 * gives the shelf values explicit serialized names for serializers that honour it.
 */
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.DTO.VTL
{
    #region Enums

    public enum DtoStorageVtlTapeShelfTypeEnum
    {
        [EnumMember(Value = "online")]
        online = 0,
        [EnumMember(Value = "offline")]
        offline = 1
    }

    public enum DtoStorageWriteProtectTapeEnum
    {
        Off = 0,
        On = 1
    }

    public enum DtoVTLTapeType
    {
        /// <summary>
        /// No member has value 0, so default(DtoVTLTapeType) is 0, which matches no named member;
        /// Uknown is -1.
        /// </summary>
        Uknown = -1,
        LTO1 = 1,
        LTO2 = 2,
        LTO3 = 3,
        LTO4 = 4,
        LTO5 = 5,
        LTO6 = 6,
        LTO7 = 7,
        LTO8 = 8
    }

    #endregion
}
