/*
 * Identity of an appliance: id, address, host name and whether it is local.
 */
namespace LanroLia.Storage.Management.Interfaces
{
    public interface IStorageApplianceIdentity
    {
        string Id { get; }
        string Ip { get; }
        string HostName { get; }
        bool IsLocal { get; }
    }
}
