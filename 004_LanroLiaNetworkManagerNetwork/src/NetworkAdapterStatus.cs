/*
 * Adapter operational states; Unknown is the default and the mapping fallback.
 */
namespace LanroLia.NetworkManager.Network
{
    public enum NetworkAdapterStatus
    {
        Unknown,
        Up,
        Down
    }
}
