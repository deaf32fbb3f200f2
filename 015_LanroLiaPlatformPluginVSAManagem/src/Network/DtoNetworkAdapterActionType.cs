/*
 * Adapter actions; Enable is zero, so it is the default value.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network
{
    public enum DtoNetworkAdapterActionType
    {
        Enable = 0,

        Disable = 1
    }
}
