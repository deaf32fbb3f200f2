namespace LanroLia.Storage.Management.SPDK
{
    public class ExtendedHaChannelConfig
    {
    }
}
