/*
 * Sends host-level commands to the VSA management plugin through DataServiceAdapterBase.
 * Configuration changes go out as referenced task commands, each tagged with an action name and
 * the appliance entity from HostEntity, and return the plugin's AsyncOperationResult. Power,
 * licence and reboot calls go out as get commands. Their DTO results are mapped to REST models
 * with Mapper.
 */
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    /// <summary>
    /// Time zone, host name, power, licence and reboot state of the local host through the plugin.
    /// </summary>
    internal class VSAHostManagementServiceProvider : DataServiceAdapterBase, IVSAHostManagementServiceProvider
    {
        public VSAHostManagementServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public AsyncOperationResult ChangeTimeZoneSettings(HostTimeZoneConfig config)
        {
            // TimeSyncMode is cast straight to the DTO enum, so the two enums must keep matching
            // numeric values.
            var settings = new DtoTimeZoneSettings
            {
                TimeZoneId = config.TimeZone,
                DateTimeSynchronizationMode = (DtoTimeSynchronizationMode)config.TimeSyncMode,
                NtpServers = config.NtpServersIp
            };
            return ExecuteReferencedTaskCommand("ChangeTimeZoneSettings", "CHANGE_TIME_ZONE", HostEntity(), settings);
        }

        public AsyncOperationResult ChangeHostNetworkSettings(HostNetworkSettingsConfig config)
        {
            // Only the host name is sent, under the CHANGE_HOST_NAME action; no other member of
            // the config reaches the plugin.
            return ExecuteReferencedTaskCommand("ChangeHostNetworkSettings", "CHANGE_HOST_NAME", HostEntity(), config.HostName);
        }

        public bool ChangePowerStateOff(string hostId)
        {
            // Returns true unless the response reports failure. The host id goes to the plugin
            // unchanged, and the callers in this document pass null.
            return !ExecuteGetCommand("PowerOff", hostId).IsFailed();
        }

        public bool ChangePowerStateReset(string hostId)
        {
            return !ExecuteGetCommand("PowerReset", hostId).IsFailed();
        }

        public StorageNodeLicense GetLicenseInfo()
        {
            return Mapper.Map<StorageNodeLicense>(ExecuteGetCommand<DtoLicenseInfo>("GetLicenseInfo"));
        }

        public ActivateLicenseOperationResultModel ActivateLicense(FileUploadModel fileUploadModel)
        {
            var result = ExecuteGetCommand<DtoActivateLicenseOperationResult>("ActivateLicense", Mapper.Map<DtoFileUpload>(fileUploadModel));
            return Mapper.Map<ActivateLicenseOperationResultModel>(result);
        }

        public bool GetNeedRebootLocalNode()
        {
            // A null response counts as no reboot needed.
            return ExecuteGetCommand<DtoStorageNodeState>("GetLocalNodeNeedRebootState")?.NeedReboot ?? false;
        }

        private static VSACommandMetadata.EntityDescriptor HostEntity()
        {
            // The id and name are empty and the type is Appliance, so the command is tagged with
            // no named entity.
            return new VSACommandMetadata.EntityDescriptor
            {
                EntityId = string.Empty,
                EntityTypeInfo = VSACommandEntityType.Appliance,
                EntityName = string.Empty
            };
        }
    }
}
