namespace LanroLia.Storage.Management.Types;

/// <summary>
/// License kinds reported for a storage node. The numbers are explicit and have gaps, so they map
/// to external codes and must not be renumbered. ExpiredOrInvalid is negative, so code that treats
/// the value as unsigned or as an index must handle it first.
/// </summary>
internal enum WCStorageNodeLicenseType
{
    /// <summary>
    /// -1
    /// Истёк срок действия лицензии
    /// или она является недействительной
    /// </summary>
    ExpiredOrInvalid = -1,

    /// <summary>
    /// 0
    /// Бесплатная лицензия для одного узла.
    /// </summary>
    OneNodeFree = 0,

    /// <summary> 
    /// 2
    /// </summary>
    VTL = 2,

    /// <summary>
    /// 5
    /// </summary>
    VirtualSanCommercial = 5,

    /// <summary>
    /// 6
    /// </summary>
    VirtualSanCommercialUnlimited = 6,

    /// <summary>
    /// 7
    /// </summary>
    Custom = 7,

    /// <summary>
    /// 8
    /// </summary>
    Unlimited = 8,

    /// <summary>
    /// 17
    /// </summary>
    VirtualSanTwoNodeFree = 17,

    /// <summary>
    /// 18
    /// </summary>
    VirtualSanFreeCore = 18,

    /// <summary>
    /// 19
    /// </summary>
    VirtualSanTrial = 19,

    /// <summary>
    /// 21
    /// </summary>
    VsaForVSphere = 21,

    /// <summary>
    /// 22
    /// </summary>
    VirtualSanFree = 22
}
