using System.Collections.Generic;
using System.Net;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin
{
    /// <summary>
    /// State of the vCenter plugin as reported by the plugin itself.
    /// </summary>
    public enum DtoEVCenterPluginStatus
    {
        NOT_INSTALLED,
        START_OK,
        VCENTER_HOST_UNREACHABLE,
        VCENTER_AUTH_FAILURE
    }

    public enum DtoEVmfsType
    {
        V6,
        V5
    }

    /// <summary>
    /// Information the vCenter plugin gives about itself and its vCenter.
    /// </summary>
    public class DtoVCenterPluginInfo : DtoBase
    {
        public DtoEVCenterPluginStatus Status { get; set; }

        public string Version { get; set; }

        public string VCenterIp { get; set; }

        public string VCenterFQDN { get; set; }

        public string[] VCenterAltIP { get; set; }

        public bool VCenterPreferFqdn { get; set; }

        public string VCenterPluginUrl { get; set; }
    }

    public class DtoVCenterPluginIntegrationInfo : DtoBase
    {
        public bool PluginEnabled { get; set; }

        public string PluginSetupEndpoint { get; set; }

        public string PluginSetupWizardUrl { get; set; }

        public string VCenterPluginPageUrl { get; set; }

        public string PluginEndpoint { get; set; }

        public DtoVCenterPluginInfo PluginInfo { get; set; }
    }

    public class DtoVCenterPluginResponse : DtoBase
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Message { get; set; }
    }

    public class DtoVCenterUser : DtoBase
    {
        public string Login { get; set; }

        public string Password { get; set; }
    }

    public class DtoVCenterUserResponse : DtoVCenterPluginResponse
    {
        public DtoVCenterUser User { get; set; }
    }

    /// <summary>
    /// Retry policy of a plugin request.
    /// </summary>
    public class DtoAttemptParams
    {
        public int attemptNumber { get; set; }

        public int pauseSecBetweenAttempt { get; set; }
    }

    /// <summary>
    /// The vSphere client session of the plugin UI (sent to the plugin as vmware-api-* headers).
    /// </summary>
    public class DtoPluginUISession
    {
        public string sessionID { get; set; } = "";

        public string endpoint { get; set; } = "";

        public string consoleSessionUid { get; set; } = "";
    }

    public class DtoPluginTaskContext
    {
        public DtoVCenterUser VCenterServiceUser { get; set; }

        public string VCenterIP { get; set; }

        public string VCenterFQDN { get; set; }

        public string VCenterGUID { get; set; }
    }

    /// <summary>
    /// Appliance settings changed since the plugin last heard of them.
    /// </summary>
    public class DtoApplianceChanges
    {
        public bool ManagementInterfaceChanged { get; set; }

        public string ManagementInterface { get; set; }

        public bool ApplianceNameChanged { get; set; }

        public bool TimeZoneChanged { get; set; }
    }

    /// <summary>
    /// A VMFS datastore found by the plugin.
    /// </summary>
    public class DtoDatastore : DtoBase
    {
    }

    public class DtoHostMountInfo : DtoBase
    {
    }

    public class DtoDatastoreCreateNodeParams
    {
        public string NodeId { get; set; }

        public string VolumeId { get; set; }
    }

    public class DtoDatastoreCreateParams
    {
        public DtoPluginUISession PluginSession { get; set; }

        public DtoDatastoreCreateNodeParams[] Nodes { get; set; }

        public string Name { get; set; }

        public string Id { get; set; }

        public long SizeInBytes { get; set; }

        public bool IsMPIO { get; set; }

        public DtoEVmfsType FStype { get; set; }
    }

    /// <summary>
    /// The vCenter host the plugin runs on.
    /// </summary>
    public class DtoHostInfo
    {
        public string Ip { get; set; }

        public string Fqdn { get; set; }

        public string[] altIp { get; set; }
    }

    /// <summary>
    /// Result of the VMFS acceptance test; Status 0 is success (values as DatastoreCreateValidationStatus).
    /// </summary>
    public class DtoDatastoreCreateValidation : DtoBase
    {
        public int Status { get; set; }

        public string ErrorMessage { get; set; }

        public DtoHostInfo Host { get; set; }
    }

    public class DtoStorageNodeValidationInfo
    {
        public string NodeId { get; set; }

        public DtoStorageNodeType HaType { get; set; }

        public IEnumerable<DtoHaCommunicationChannel> HaCommunicationChannels { get; set; }
    }

    public class DtoValidateVMFSStorageNodeParams
    {
        public IEnumerable<DtoStorageNodeValidationInfo> Nodes { get; set; }

        public DtoFailoverStrategyType? HaFailoverStrategy { get; set; }
    }
}
