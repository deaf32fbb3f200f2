/*
 * Empty event data type for device events, carrying no values.
 */
namespace LanroLia.Storage.Management.SPDK.Exceptions
{
    public class DeviceEventArgs : EventArgs
    {
    }
}
