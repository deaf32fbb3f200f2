/*
 * Three-level network health status: Ok, Warning or Critical.
 */
namespace LanroLia.Storage.Management.NetworkManagement
{
    public enum NodeNetworkStatus
    {
        Ok,
        Warning,
        Critical
    }
}
