/*
 * Two-state outcome of a connectivity repair, with Success as zero.
 */
namespace LanroLia.Storage.Management.DTO;

public enum DtoFixConnectivityResult
{
    Success,
    Failure
}
