/*
 * Lists link duplex modes, with Unknown as the zero default.
 */
namespace LanroLia.NetworkManager.Network
{
    public enum NetworkAdapterDuplexMode
    {
        Unknown,
        Half,
        Full
    }
}
