/*
 * Lists the physical port kinds an adapter can report, Unknown being the default.
 */
namespace LanroLia.NetworkManager.Network
{
    public enum NetworkAdapterPort
    {
        Unknown,
        TwistedPair,
        AUI,
        BNC,
        MII,
        Fibre
    }
}
