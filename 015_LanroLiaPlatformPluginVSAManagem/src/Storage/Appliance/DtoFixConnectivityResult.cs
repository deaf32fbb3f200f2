/*
 * Result of a connectivity repair: Success is zero and Failure is one.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;

public enum DtoFixConnectivityResult
{
    Success = 0,
    Failure = 1
}
