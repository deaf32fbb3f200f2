using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    /// <summary>
    /// Works with the hypervisor management console plugin: change notices, datastore checks and
    /// creation, and the default console user.
    /// </summary>
    public interface IVCenterPluginManager
    {
        /// <summary>
        /// Notifies appliance changes to vCenter Plugin
        /// </summary>
        /// <param name="changesTaskId">A ID of the task to track the changes notification status</param>
        /// <param name="changes">The changes to notify</param>
        /// <param name="context">A command context to execute the changes notification</param>
        Task NotifyApplianceChangesAsync(string changesTaskId, DtoApplianceChanges changes, ICommandContext context);
        
        /// <summary>
        /// Validates the node for datastore creation
        /// </summary>
        /// <param name="nodeId">An ID of the VMFS datastore node</param>
        /// <param name="session">A UI session to interact vCenter</param>
        /// <param name="context">A command context to execute validation</param>
        /// <returns>Storage datastore<see cref="DtoDatastore"/></returns>
        Task<DtoDatastore> CheckDiskAssociatedVmfsStorageAsync(string nodeId, string volumeId, DtoPluginUISession session, ICommandContext context);
        
        /// <summary>
        /// Checks conditions for VMFS datastore creation
        /// </summary>
        /// <param name="par">An parameters to check</param>
        /// <param name="context">A command context to execute checking</param>
        /// <returns>Checking conditions result<see cref="DtoDatastoreCreateValidation"/></returns>
        Task<DtoDatastoreCreateValidation> ValidateVmfsStorageCreationConditionsAsync(DtoValidateVMFSStorageNodeParams par, ICommandContext context);

        /// <summary>
        /// Creates VMFS datastore
        /// </summary>
        /// <param name="virtualDiskTaskId">A task ID</param>
        /// <param name="datastoreParams">An datastore creation parameters<see cref="DtoDatastoreCreateParams"/></param>
        /// <param name="context">A command context to execute datastore creation</param>
        /// <returns>An operation result<see cref="DtoOperationResult"/></returns>
        Task<DtoOperationResult> CreateVmfsDatastoreAsync(string virtualDiskTaskId, DtoDatastoreCreateParams datastoreParams, ICommandContext context);

        /// <summary>
        /// Retrieves the default vCenter user
        /// </summary>
        /// <param name="context">A command context to execute the request</param>
        /// <returns>The default vCenter user<see cref="DtoVCenterUserResponse"/></returns>
        Task<DtoVCenterUserResponse> GetDefaultVCenterUserAsync(ICommandContext context);

        /// <summary>
        /// Sets a default vCenter user credentials on particular storage
        /// and(if needed) replicate the credentials to others bonded storages
        /// </summary>
        /// <param name="user">A credentials to set<see cref="DtoVCenterUser"/></param>
        /// <param name="context">A command context to execute setting of default vCenter user of particular datastore</param>
        /// <returns>An operation result<see cref="DtoVCenterPluginResponse"/></returns>
        Task<DtoVCenterPluginResponse> ChangeDefaultVCenterUserAsync(DtoVCenterUser user, ICommandContext context);

        /// <summary>
        /// Retrieves vCenter Plugin integration info
        /// </summary>
        /// <param name="context">A command context to execute request</param>
        /// <returns>Integration info<see cref="DtoVCenterPluginIntegrationInfo"/></returns>
        Task<DtoVCenterPluginIntegrationInfo> GetPluginInfoAsync(ICommandContext context);

        /// <summary>
        /// Rescan particular datastore
        /// </summary>
        /// <param name="pluginSession">A vCenter UI session to interact vCenter</param>
        /// <param name="pluginContext">A vCenter UI task execution context to track task execution</param>
        /// <param name="context">A command context to execute rescaning</param>
        /// <returns>An operation execution result<see cref="DtoOperationResult"/></returns>
        Task<DtoOperationResult> RescanDatastoreAsync(DtoPluginUISession pluginSession, DtoPluginTaskContext pluginContext, ICommandContext context);

        /// <summary>
        /// It tries to retrieve a vCenter Plugin integration info
        /// </summary>
        /// <param name="endpoint">A path to vCenter Plugin</param>
        /// <param name="prams">A vCenter attempt parameters</param>
        /// <param name="context">A command context to try to retrieve a vCenter Plugin integration info</param>
        /// <returns>Integration info<see cref="DtoVCenterPluginIntegrationInfo"/></returns>
        Task<DtoVCenterPluginIntegrationInfo> TryGetExternalPluginInfoAsync(string endpoint, DtoAttemptParams prams, ICommandContext context);

        /// <summary>
        /// It tries to retrieve a vCenter Plugin integration info
        /// </summary>
        /// <param name="prams">A vCenter attempt parameters</param>
        /// <param name="context">A command context to try to retrieve a vCenter Plugin integration info</param>
        /// <returns>Integration info<see cref="DtoVCenterPluginIntegrationInfo"/></returns>
        Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoAsync(DtoAttemptParams prams, ICommandContext context);
        
        /// <summary>
        /// It tries to retrieve a vCenter Plugin integration info faster
        /// </summary>
        /// <param name="context">A command context to try to retrieve a vCenter Plugin integration info</param>
        /// <returns>Integration info<see cref="DtoVCenterPluginIntegrationInfo"/></returns>
        Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoFastAsync(ICommandContext context);
    }
}
