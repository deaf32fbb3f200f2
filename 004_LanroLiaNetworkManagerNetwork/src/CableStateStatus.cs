/*
 * Lists the cable states an adapter can report, with Unknown as the zero default.
 */
namespace LanroLia.NetworkManager.Network
{
    public enum CableStateStatus
    {
        Unknown,
        Plugged,
        Unplugged,
    }
}
