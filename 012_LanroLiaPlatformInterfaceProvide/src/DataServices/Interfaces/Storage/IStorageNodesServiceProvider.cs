/*
 * Declares storage node operations: listing nodes with optional extra detail, compatibility
 * checks, join settings and partner tokens, fixing connectivity, adding and deleting appliances,
 * validating nodes, updating storage data, and acquiring and releasing a distributed lock.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage
{
    public interface IStorageNodesServiceProvider
    {
        /// <summary>
        /// The three flags default to false, so a call with only a node id asks for none of the
        /// extra detail.
        /// </summary>
        IEnumerable<StorageNode> GetStorageNodes(string nodeId, bool includeNetworkAdapters = false, bool includeSshInfo = false, bool includeHardwareInfo = false);

        ApplianceCompability CheckCompatibility(string nodeId, ApplianceCredentials credentials);

        JoinSettings GetJoinSettings();
        JoinPartnerToken GetJoinPartnerToken(GetJoinPartnerToken partner);

        FixConnectivityInfo FixConnectivity(FixConnectivityData connectivityData);

        /// <summary>
        /// AddAppliance takes and returns the same model type, while AddStorageAppliance takes
        /// credentials and returns an asynchronous result.
        /// </summary>
        AddAppliance AddAppliance(string nodeId, AddAppliance appliance);

        AsyncOperationResult AddStorageAppliance(ApplianceCredentials appliance);

        AsyncOperationResult DeleteStorageAppliance(DeleteAppliance deleteAppliance);

        ValidateNodesResult ValidateNodes(HaValidateConfigParams haValidateConfigParams);

        AsyncOperationResult UpdateStorageData(UpdateDataConfig updateDataConfig);

        /// <summary>
        /// Acquire and release form a pair. Release takes the lock uid as a string, not the
        /// LockIdentity that acquire returns.
        /// </summary>
        LockIdentity AcquireLock(LockDescriptor lockDescriptor);
        void ReleaseLock(string lockUid);
    }
}
