/*
 * Declares listing storage pools per node and creating, editing, rebuilding and deleting pools as
 * asynchronous operations, along with two pool profile queries.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IStoragePoolsProvider
    {
        IEnumerable<StoragePool> GetStoragePools(string nodeId);
        AsyncOperationResult CreatePools(CreationPoolsParamsModel param);
        AsyncOperationResult EditPool(EditingPoolParams editingPoolParams);
        AsyncOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams);
        AsyncOperationResult DeletePool(DeletePoolParams param);
        /// <summary>
        /// Takes physical disk identities rather than a pool id, so profiles are requested for a
        /// chosen set of disks.
        /// </summary>
        AvailabilityProfilesInfo GetPoolsProfiles(PhysicalDiskIdentity[] disks);
        /// <summary>
        /// Takes a node id and a pool id instead, giving the profile of available configurations
        /// for one pool.
        /// </summary>
        PoolProfile GetPoolProfileBasedAvailableConfigurations(string nodeId, string poolId);
    }
}
