/*
 * Adapter link state; Unknown is zero, so it is the default value.
 */
namespace LanroLia.NetworkManager.DTO
{
    public enum NetworkAdapterStatusDto
    {
        Unknown = 0,

        Up = 1,

        Down = 2,
    }
}
