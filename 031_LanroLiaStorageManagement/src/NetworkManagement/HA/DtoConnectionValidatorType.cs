/*
 * Flags enum that combines which connection checks to run with an any-versus-all mode bit.
 */
using System;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    [Flags]
    public enum DtoConnectionValidatorType
    {
        /// <summary>
        /// ValidateAll is zero, so it means that the ValidateAny bit is absent;
        /// HasFlag(ValidateAll) is true for every value.
        /// </summary>
        ValidateAll = 0x0,
        ValidateAny = 0x1,
        IpDuplicate = 0x2,
        Ping = 0x4,
        Mtu = 0x8,
        Bandwidth = 0x10,

        AllAvailable = IpDuplicate | Ping | Mtu | Bandwidth,
        /// <summary>
        /// Worked value: AllAvailable is 0x2|0x4|0x8|0x10 = 0x1E, and adding ValidateAny gives
        /// 0x1F.
        /// </summary>
        AnyAvailable = AllAvailable | ValidateAny,
        RemoteAllAvailable = Ping,
        RemoteAnyAvailable = Ping | ValidateAny,

        IgnoreBandwidth = IpDuplicate | Ping | Mtu,

        AnyAvailableAndIgnoreDuplicates = Ping | Mtu | Bandwidth | ValidateAny,
        IgnoreDuplicatesAndBandwidth = Ping | Mtu,
    }
}
