/*
 * Adapter roles; Unassigned is zero, so it is the default value.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Enums
{
    public enum DtoNetworkAdapterRoleType
    {
        Unassigned = 0,

        ISCSI = 1,

        Management = 2,

        Replica = 3
    }
}
