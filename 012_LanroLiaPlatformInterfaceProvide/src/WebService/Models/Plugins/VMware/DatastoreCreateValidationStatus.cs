/*
 * Datastore-creation validation results, numbered in groups: 0–1 general, 5–8 plugin, 10–13
 * network adapter, 20–22 vCenter. A member without an explicit value follows its predecessor, so
 * InvalidStorageNode is 8.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
    public enum DatastoreCreateValidationStatus {
        Ok,
        GeneralFail,
        PluginDisabled = 5,
        NoInstalledPluginFound,
        PluginNotInstalledCorrectly,
        InvalidStorageNode,
        NetworkAdapterWithIScsiRoleNotFound = 10,
        NetworkAdapterWithIScsiRoleNotInStaticMode,
        NetworkAdapterInvalidConfiguration,
        NetworkAdapterInvalidState,
        VCenterNoServersConfigured = 20,
        VCenterUnavailable,
        VCenterDifferentInstances
    }
}
