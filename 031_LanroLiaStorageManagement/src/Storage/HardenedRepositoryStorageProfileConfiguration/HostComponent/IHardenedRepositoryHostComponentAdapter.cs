/*
 * Mirrors the four operations of IHardenedRepositoryHostComponent but returns a DtoOperationResult
 * from each, where that interface returns strings or nothing.
 */
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration.HostComponent
{
    interface IHardenedRepositoryHostComponentAdapter
    {
        DtoOperationResult AssignStoragePoolOwner(string username, string path);
        DtoOperationResult AssignUserPermissions(string path);
        DtoOperationResult AllowPort(int port);
        DtoOperationResult AllowRangePorts(int firstPort, int lastPort);
    }
}
