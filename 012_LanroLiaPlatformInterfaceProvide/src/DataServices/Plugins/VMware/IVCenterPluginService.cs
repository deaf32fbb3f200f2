/*
 * Declares the VMware vCenter plugin integration: checking the VMFS datastore associated with a
 * volume, validating and creating VMFS datastores, preparing the plugin for upgrade, notifying it
 * of appliance changes, managing the default vCenter user, rescanning a datastore, and reading
 * plugin integration info with or without retry settings.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware
{
    public interface IVCenterPluginService
    {
        /// <summary>
        /// This member and the next both check the VMFS datastore tied to a volume. This one
        /// returns an asynchronous result, and the next returns the datastore model for a node, a
        /// volume id and a session.
        /// </summary>
        AsyncOperationResult CheckDiskAssociatedVmfsStorageAsync(VirtualVolume virtualVolume);

        DatastoreModel CheckDiskAssociatedVmfsStorage(string nodeId, string volumeId, PluginUISession session);

        DatastoreCreateValidationModel ValidateVmfsStorageCreationConditions(ValidateVMFSStorageNodeParams par);

        /// <summary>
        /// The two overloads differ in whether a node id and a volume name are passed. Both take
        /// the task id of a virtual disk operation.
        /// </summary>
        AsyncOperationResult CreateVmfsDatastore(string virtualDiskTaskId, string nodeId, string virtualVolumeName, DatastoreCreateParams datastoreParams);

        AsyncOperationResult CreateVmfsDatastore(string virtualDiskTaskId, DatastoreCreateParams datastoreParams);

        /// <summary>
        /// Takes a wait in seconds for plugin readiness, 20 when omitted.
        /// </summary>
        AsyncOperationResult PreparePluginForUpgrade(uint waitSecondsForPluginReady = 20);

        void NotifyApplianceChangesAsync(string changesTaskId, ApplianceChangesModel changes);
        VCenterUserResponse GetDefaultVCenterUser();
        VCenterPluginResponse ChangeDefaultVCenterUser(VCenterUser user);
        VCenterPluginIntegrationInfo GetPluginInfo(string nodeId = null);

        AsyncOperationResult RescanDatastore(PluginUISession pluginSession, SessionContext sessionContext, PluginTaskContext pluginContext);

        /// <summary>
        /// Defaults are one attempt and a 5-second pause between attempts. TryGetPluginInfo has the
        /// same defaults without an endpoint.
        /// </summary>
        VCenterPluginIntegrationInfo TryGetExternalPluginInfo(string endpoint, uint attemptNumber = 1, uint pauseSecBetweenAttempt = 5);

        VCenterPluginIntegrationInfo TryGetPluginInfo(uint attemptNumber = 1, uint pauseSecBetweenAttempt = 5);

        VCenterPluginIntegrationInfo TryGetPluginInfoFast();
    }
}
