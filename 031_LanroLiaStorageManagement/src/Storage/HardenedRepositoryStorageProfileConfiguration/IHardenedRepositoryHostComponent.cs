/*
 * Declares hardened repository host operations: assigning a pool owner and user permissions on a
 * path, and allowing a port or port range.
 */
namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration
{
    interface IHardenedRepositoryHostComponent
    {
        string AssignStoragePoolOwner(string username, string path);
        string AssignUserPermissions(string path);
        void AllowPort(int port);
        void AllowRangePorts(int firstPort, int lastPort);
    }
}
