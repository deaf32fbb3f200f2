/*
 * Declares host-level administration: time zone and network changes returned as asynchronous
 * results, power off and reset for a host id, reading the license, activating a license from an
 * uploaded file, and checking whether the local node needs a reboot.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IVSAHostManagementServiceProvider
    {
        AsyncOperationResult ChangeTimeZoneSettings(HostTimeZoneConfig config);

        AsyncOperationResult ChangeHostNetworkSettings(HostNetworkSettingsConfig config);

        bool ChangePowerStateOff(string hostId);

        bool ChangePowerStateReset(string hostId);

        RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.StorageNodeLicense GetLicenseInfo();

        ActivateLicenseOperationResultModel ActivateLicense(FileUploadModel fileUploadModel);

        bool GetNeedRebootLocalNode();
    }
}
