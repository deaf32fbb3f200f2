/*
 * Holds shell script file names as constants, one per client operation, covering block device, HA,
 * service, transport and configuration tasks. Being const, the values are compiled into calling
 * code, so changing one requires rebuilding every caller.
 */
namespace Spdk.Client.Models
{
    public static class ScriptNames
    {
        public const string DeleteBDevBashFile = "bdev_delete.sh";
        public const string GetBDevBashFile = "bdev_get.sh";
        public const string InitServiceBashFile = "initialize_service.sh";
        public const string InitTransportProtocolBashFile = "initialize_transport.sh";
        public const string CreateBDevNullDeviceBashFile = "bdev_null_create.sh";
        public const string CreateBDevMallocDeviceBashFile = "bdev_malloc_create.sh";
        public const string CreateHABashFile = "bdev_create_ha.sh";
        public const string GetHAInfoBashFile = "bdev_ha_info.sh";
        public const string ClearServiceBashFile = "clear_service.sh";
        public const string GetInitialConfigBashFile = "get_initial_config.sh";
    }
}
