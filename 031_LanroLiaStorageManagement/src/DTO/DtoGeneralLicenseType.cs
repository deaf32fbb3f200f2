namespace LanroLia.Storage.Management.DTO;

/// <summary>
/// Unlicensed is 0, so an unset value means the node has no license.
/// </summary>
public enum DtoGeneralLicenseType
{
    Unlicensed, //indicates that node don't have any type of license
    Free,
    Trial,
    Paid
}
