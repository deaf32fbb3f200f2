/*
 * Maps command action names to the category they belong to. Action names are string constants, and
 * the static constructor registers most of them with a VSACommandType in a private dictionary
 * keyed by the name. GetActionType looks a name up and returns NamesManager's property-name key
 * for its category. Unknown names fall back to the Storage category with an error log, while null
 * or empty names give null with a warning. VSACommandMetadata holds only a nested entity
 * descriptor struct.
 */
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using NLog;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    /// <summary>
    /// Has no state of its own; it serves only as the enclosing type for EntityDescriptor.
    /// </summary>
    public class VSACommandMetadata
    {
         public VSACommandMetadata()
        {
        }

        /// <summary>
        /// Plain value struct with public fields; nothing in this file reads or fills it.
        /// </summary>
        public struct EntityDescriptor
        {
            public string EntityId;
            public VSACommandEntityType EntityTypeInfo;
            public string EntityName;
        }
    }
    public static class VSACommandMetadataActionsInfo
    {
        /// <summary>
        /// Used only by GetActionType, for its warning and error messages.
        /// </summary>
        private static ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        #region APPLIANCE
        /// <summary>
        /// The constant values, not their names, are the dictionary keys, and lookup uses the
        /// default ordinal, case-sensitive comparer, so callers must pass the exact value.
        /// </summary>
        public const string ADD_APPLIANCE = "ADD_APPLIANCE";
        public const string FIX_CONNECTIVITY = "FIX_CONNECTIVITY";
        public const string DELETE_APPLIANCE = "DELETE_APPLIANCE";
        public const string VALIDATE_NODES = "VALIDATE_NODES";
        public const string UPDATE_STORAGE_DATA = "UPDATE_STORAGE_DATA";
        public const string ZIP_AND_SAVE_LOGS = "ZIP_AND_SAVE_LOGS";
        /// <summary>
        /// Not registered in the static constructor, so GetActionType logs an error and returns the
        /// Storage key; the same holds for SET_LOGS_SETTINGS and START_VCENTER_PLUGIN_UPGRADE.
        /// </summary>
        public const string GET_LOGS_SETTINGS = "GET_LOGS_SETTINGS";
        public const string SET_LOGS_SETTINGS = "SET_LOGS_SETTINGS";
        /// <summary>
        /// The value is mixed case, so only "StartApplianceUpgrade" matches;
        /// "START_APPLIANCE_UPGRADE" would hit the Storage fallback.
        /// </summary>
        public const string START_APPLIANCE_UPGRADE = "StartApplianceUpgrade";
        public const string START_VCENTER_PLUGIN_UPGRADE = "StartvCenterPluginUpgrade";
        #endregion
        #region POOL RELATED ACTIONS
        public const string DELETE_POOL = "DELETE_POOL";
        public const string EDIT_POOL = "EDIT_POOL";
        public const string REBUILD_POOL = "REBUILD_POOL";
        public const string REPLACE_DISK = "REPLACE_DISK";
        public const string CREATE_POOL = "CREATE_POOL";
        public const string CREATE_POOLS = "CREATE_POOLS";
        #endregion
        #region VIRTUAL DISK RELATED ACTIONS
        public const string CREATE_VIRTUAL_DISK = "CREATE_VIRTUAL_DISK";
        #endregion
        #region HIGH AVAILABILITY
        public const string CHANGE_HA_COMMUNICATION_CHANNELS = "CHANGE_HA_COMMUNICATION_CHANNELS";
        public const string CHANGE_MAINTENANCE_MODE = "CHANGE_MAINTENANCE_MODE";
        public const string CHANGE_HA_SYNCHRONIZATION_PRIORITY = "CHANGE_HA_SYNCHRONIZATION_PRIORITY";
        public const string START_HA_SYNCHRONIZATION = "START_HA_SYNCHRONIZATION";
        public const string MARK_HA_SYNCHRONIZATION = "MARK_HA_SYNCHRONIZATION";
        public const string ADD_HA_PARTNER = "ADD_HA_PARTNER";
        public const string REMOVE_HA_PARTNER = "REMOVE_HA_PARTNER";
        #endregion
        public const string DELETE_VIRTUAL_DISK = "DELETE_VIRTUAL_DISK";
        public const string EDIT_VIRTUAL_DISK = "EDIT_VIRTUAL_DISK";
        public const string CHANGE_ACCESS_RIGHTS = "CHANGE_ACCESS_RIGHTS";
        public const string RESCAN_PHYSICAL_DISKS = "RESCAN_PHYSICAL_DISKS";
        public const string WIPE_DISKS = "WIPE_DISKS";
        public const string DELETE_DISKS = "DELETE_DISKS";
        public const string DELETE_DISK = "DELETE_DISK";
        public const string CHANGE_HA_SYNC_STRATEGY = "CHANGE_HA_SYNC_STRATEGY";
        public const string CHANGE_NETWORK_ADAPTER_SETTINGS = "CHANGE_NETWORK_ADAPTER_SETTINGS";
        public const string CHANGE_NODES_NETWORK_ADAPTER_SETTINGS = "CHANGE_NODES_NETWORK_ADAPTER_SETTINGS";
        public const string ROLLBACK_HA_NETWORK_CONFIG = "ROLLBACK_HA_NETWORK_CONFIG";
        public const string VALIDATE_HA_NETWORK_CONFIG = "VALIDATE_HA_NETWORK_CONFIG";
        public const string PREPARE_HA_NETWORK_CONFIG = "PREPARE_HA_NETWORK_CONFIG";
        public const string CHANGE_TIME_ZONE_SETTINGS = "CHANGE_TIME_ZONE_SETTINGS";
        public const string CHANGE_HOST_NETWORK_SETTINGS = "CHANGE_HOST_NETWORK_SETTINGS";
        public const string RUN_ZERO_DAY_WIZARD = "RUN_ZERO_DAY_WIZARD";
        /// <summary>
        /// Not registered, unlike RUN_ZERO_DAY_WIZARD, so it resolves through the Storage fallback
        /// with an error log.
        /// </summary>
        public const string RESET_ZERO_DAY_WIZARD = "RESET_ZERO_DAY_WIZARD";
        public const string CHANGE_POWER_STATE_OFF = "CHANGE_POWER_STATE_OFF";
        public const string CHANGE_POWER_STATE_RESET = "CHANGE_POWER_STATE_RESET";
        public const string CREATE_DATASTORE_VMFS = "CREATE_DATASTORE_VMFS";
        public const string RESCAN_DATASTORE = "RESCAN_DATASTORE";
        #region USER ACTIONS
        public const string USER_LOGGED_IN = "USER_LOGGED_IN";
        public const string USER_LOGGED_OFF = "USER_LOGGED_OFF";
        public const string AUTHENTICATION_FAILED = "AUTHENTICATION_FAILED";
        public const string CHANGE_USER_PASSWORD = "CHANGE_USER_PASSWORD";
        public const string GET_USER = "GET_USER";
        public const string GET_USERS = "GET_USERS";
        public const string CREATE_USER = "CREATE_USER";
        public const string EDIT_USER = "EDIT_USER";
        public const string REMOVE_USERS = "REMOVE_USERS";
        /// <summary>
        /// Not registered, so it resolves to the Storage key rather than User, which the other user
        /// actions get.
        /// </summary>
        public const string GET_PERMISSIONS = "GET_PERMISSIONS";
        public const string GET_ROLES = "GET_ROLES";
        public const string USER_CONTAINS_ANY_ROLE = "USER_CONTAINS_ANY_ROLE";
        public const string CHANGE_USER_SSH_CONFIG = "CHANGE_USER_SSH_CONFIG";
        public const string CHANGE_USER_ACCESS = "CHANGE_USER_ACCESS";
        public const string REGISTER_USER_ACCESS = "REGISTER_USER_ACCESS";
        public const string UNREGISTER_USER_ACCESS = "UNREGISTER_USER_ACCESS";
        #endregion
        public const string CHANGE_SERVICE_STATE = "CHANGE_SERVICE_STATE";
        public const string ACTIVATE_LICENSE = "ACTIVATE_LICENSE";
        #region STORAGE VOLUME ACTIONS
        public const string CREATE_STORAGE_VOLUME = "CREATE_STORAGE_VOLUME";
        public const string CREATE_STORAGE_VOLUMES = "CREATE_STORAGE_VOLUMES";
        public const string EDIT_STORAGE_VOLUME = "EDIT_STORAGE_VOLUME";
        public const string DELETE_STORAGE_VOLUME = "DELETE_STORAGE_VOLUME";
        public const string DELETE_STORAGE_VOLUMES = "DELETE_STORAGE_VOLUMES";
        public const string ASSIGN_USER_TO_STORAGE_VOLUME = "ASSIGN_USER_TO_STORAGE_VOLUME";
        #endregion
        public const string CREATE_VHR_USER = "CREATE_VHR_USER";
        public const string GET_SPDK_SETTINGS = "GET_SPDK_SETTINGS";
        /// <summary>
        /// The constant's name and value differ in casing; the value CHANGE_SPDK_SETTINGS is the
        /// key that must be passed, and the same applies to PrepareSpdkEnvironment.
        /// </summary>
        public const string ChangeSpdkSettings = "CHANGE_SPDK_SETTINGS";
        public const string PrepareSpdkEnvironment = "PREPARE_SPDK_ENVIRONMENT";
        /// <summary>
        /// Name and value are the same mixed-case string, and it is registered as Appliance.
        /// </summary>
        public const string NotificationVersion = "NotificationVersion";
        #region FILE SHARE
        public const string CREATE_SMB_FILE_SHARE = "CREATE_SMB_FILE_SHARE";
        public const string CREATE_NFS_FILE_SHARE = "CREATE_NFS_FILE_SHARE";
        public const string DELETE_SMB_FILE_SHARE = "DELETE_SMB_FILE_SHARE";
        public const string DELETE_NFS_FILE_SHARE = "DELETE_NFS_FILE_SHARE";
        public const string EDIT_SMB_FILE_SHARE = "EDIT_SMB_FILE_SHARE";
        public const string EDIT_NFS_FILE_SHARE = "EDIT_NFS_FILE_SHARE";
        #endregion
        #region VTL
        public const string CREATE_VTL_DEVICE = "CREATE_VTL_DEVICE";
        public const string DELETE_VTL_DEVICE = "DELETE_VTL_DEVICE";
        public const string ADD_VTL_TAPE = "ADD_VTL_TAPE";
        public const string ADD_VTL_TAPES = "ADD_VTL_TAPES";
        public const string CHANGE_WRITE_PROTECT_TAPE = "CHANGE_WRITE_PROTECT_TAPE";
        /// <summary>
        /// Not registered, although the single-tape CHANGE_WRITE_PROTECT_TAPE is, so it falls back
        /// to Storage with an error log.
        /// </summary>
        public const string CHANGE_WRITE_PROTECT_TAPES = "CHANGE_WRITE_PROTECT_TAPES";
        public const string MOVE_VTL_TAPE = "MOVE_VTL_TAPE";
        public const string MOVE_VTL_TAPES = "MOVE_VTL_TAPES";
        public const string DELETE_VTL_TAPE = "DELETE_VTL_TAPE";
        public const string DELETE_VTL_TAPES = "DELETE_VTL_TAPES";
        #endregion
        /// <summary>
        /// Name repeats the dictionary key; only CommandType is read back.
        /// </summary>
        private struct ActionDescriptor
        {
            public string Name;
            public VSACommandType CommandType;
        }
        /// <summary>
        /// Filled only by the static constructor and only read afterwards, and the runtime runs
        /// type initialization once before any thread can call GetActionType.
        /// </summary>
        private static Dictionary<string, ActionDescriptor> _actions = new Dictionary<string, ActionDescriptor>();

        /// <summary>
        /// Runs once before first use, after both static field initializers, so _actions already
        /// exists when AddAction is called. Categories follow the constant groups only in part: HA,
        /// pool, disk and VTL actions are Storage, while time zone, power, zero-day and SPDK
        /// actions are Appliance.
        /// </summary>
        static VSACommandMetadataActionsInfo()
        {
            AddAction(FIX_CONNECTIVITY, VSACommandType.Appliance);
            AddAction(ADD_APPLIANCE, VSACommandType.Appliance);
            AddAction(VALIDATE_NODES, VSACommandType.Appliance);
            AddAction(DELETE_APPLIANCE, VSACommandType.Appliance);
            AddAction(UPDATE_STORAGE_DATA, VSACommandType.Appliance);
            AddAction(ZIP_AND_SAVE_LOGS, VSACommandType.Appliance);
            AddAction(START_APPLIANCE_UPGRADE, VSACommandType.Appliance);
            AddAction(ADD_HA_PARTNER, VSACommandType.Storage);
            AddAction(REMOVE_HA_PARTNER, VSACommandType.Storage);
            AddAction(CHANGE_MAINTENANCE_MODE, VSACommandType.Storage);
            AddAction(CHANGE_HA_SYNCHRONIZATION_PRIORITY, VSACommandType.Storage);
            AddAction(START_HA_SYNCHRONIZATION, VSACommandType.Storage);
            AddAction(MARK_HA_SYNCHRONIZATION, VSACommandType.Storage);
            AddAction(CHANGE_HA_SYNC_STRATEGY, VSACommandType.Storage);
            AddAction(DELETE_POOL, VSACommandType.Storage);
            AddAction(EDIT_POOL, VSACommandType.Storage);
            AddAction(REBUILD_POOL, VSACommandType.Storage);
            AddAction(REPLACE_DISK, VSACommandType.Storage);
            AddAction(CREATE_POOL, VSACommandType.Storage);
            AddAction(CREATE_POOLS, VSACommandType.Storage);
            AddAction(CREATE_VIRTUAL_DISK, VSACommandType.Storage);
            AddAction(CHANGE_HA_COMMUNICATION_CHANNELS, VSACommandType.Storage);
            AddAction(DELETE_VIRTUAL_DISK, VSACommandType.Storage);
            AddAction(EDIT_VIRTUAL_DISK, VSACommandType.Storage);
            AddAction(CHANGE_ACCESS_RIGHTS, VSACommandType.Storage);
            AddAction(CHANGE_TIME_ZONE_SETTINGS, VSACommandType.Appliance);
            AddAction(CHANGE_NETWORK_ADAPTER_SETTINGS, VSACommandType.Network);
            AddAction(CHANGE_NODES_NETWORK_ADAPTER_SETTINGS, VSACommandType.Network);
            AddAction(VALIDATE_HA_NETWORK_CONFIG, VSACommandType.Network);
            AddAction(ROLLBACK_HA_NETWORK_CONFIG, VSACommandType.Network);
            AddAction(CHANGE_POWER_STATE_OFF, VSACommandType.Appliance);
            AddAction(CHANGE_POWER_STATE_RESET, VSACommandType.Appliance);
            AddAction(NotificationVersion, VSACommandType.Appliance);
            AddAction(RUN_ZERO_DAY_WIZARD, VSACommandType.Appliance);
            // Registered as Appliance, while the other disk actions below are Storage.
            AddAction(RESCAN_PHYSICAL_DISKS, VSACommandType.Appliance);
            AddAction(WIPE_DISKS, VSACommandType.Storage);
            AddAction(DELETE_DISKS, VSACommandType.Storage);
            AddAction(DELETE_DISK, VSACommandType.Storage);
            AddAction(CHANGE_HOST_NETWORK_SETTINGS, VSACommandType.Network);
            AddAction(PREPARE_HA_NETWORK_CONFIG, VSACommandType.Network);
            AddAction(CREATE_DATASTORE_VMFS, VSACommandType.Storage);
            AddAction(RESCAN_DATASTORE, VSACommandType.Storage);
            #region USER
            AddAction(USER_LOGGED_IN, VSACommandType.User);
            AddAction(USER_LOGGED_OFF, VSACommandType.User);
            AddAction(AUTHENTICATION_FAILED, VSACommandType.User);
            AddAction(CHANGE_USER_PASSWORD, VSACommandType.User);
            AddAction(CREATE_USER, VSACommandType.User);
            AddAction(EDIT_USER, VSACommandType.User);
            AddAction(REMOVE_USERS, VSACommandType.User);
            AddAction(CHANGE_USER_ACCESS, VSACommandType.User);
            AddAction(REGISTER_USER_ACCESS, VSACommandType.User);
            AddAction(UNREGISTER_USER_ACCESS, VSACommandType.User);
            AddAction(CHANGE_USER_SSH_CONFIG, VSACommandType.User);
            AddAction(USER_CONTAINS_ANY_ROLE, VSACommandType.User);
            AddAction(GET_USERS, VSACommandType.User);
            AddAction(GET_USER, VSACommandType.User);
            AddAction(GET_ROLES, VSACommandType.User);
            #endregion USER
            AddAction(CHANGE_SERVICE_STATE, VSACommandType.Appliance);
            // Registered as Storage, while CHANGE_SERVICE_STATE just above is Appliance.
            AddAction(ACTIVATE_LICENSE, VSACommandType.Storage);
            #region STORAGE VOLUME
            AddAction(CREATE_STORAGE_VOLUME, VSACommandType.Storage);
            AddAction(CREATE_STORAGE_VOLUMES, VSACommandType.Storage);
            AddAction(EDIT_STORAGE_VOLUME, VSACommandType.Storage);
            AddAction(DELETE_STORAGE_VOLUME, VSACommandType.Storage);
            AddAction(DELETE_STORAGE_VOLUMES, VSACommandType.Storage);
            AddAction(ASSIGN_USER_TO_STORAGE_VOLUME, VSACommandType.Storage);
            #endregion
            // Falls outside the user region but still gets the User category.
            AddAction(CREATE_VHR_USER, VSACommandType.User);
            #region FILE SHARE
            AddAction(CREATE_SMB_FILE_SHARE, VSACommandType.FileShare);
            AddAction(CREATE_NFS_FILE_SHARE, VSACommandType.FileShare);
            AddAction(DELETE_SMB_FILE_SHARE, VSACommandType.FileShare);
            AddAction(DELETE_NFS_FILE_SHARE, VSACommandType.FileShare);
            AddAction(EDIT_SMB_FILE_SHARE, VSACommandType.FileShare);
            AddAction(EDIT_NFS_FILE_SHARE, VSACommandType.FileShare);
            #endregion FILE SHARE
            AddAction(ChangeSpdkSettings, VSACommandType.Appliance);
            AddAction(GET_SPDK_SETTINGS, VSACommandType.Appliance);
            AddAction(PrepareSpdkEnvironment, VSACommandType.Appliance);
            #region VTL
            AddAction(CREATE_VTL_DEVICE, VSACommandType.Storage);
            AddAction(MOVE_VTL_TAPE, VSACommandType.Storage);
            AddAction(MOVE_VTL_TAPES, VSACommandType.Storage);
            AddAction(ADD_VTL_TAPE, VSACommandType.Storage);
            AddAction(ADD_VTL_TAPES, VSACommandType.Storage);
            AddAction(DELETE_VTL_DEVICE, VSACommandType.Storage);
            AddAction(CHANGE_WRITE_PROTECT_TAPE, VSACommandType.Storage);
            AddAction(DELETE_VTL_TAPE, VSACommandType.Storage);
            AddAction(DELETE_VTL_TAPES, VSACommandType.Storage);
            #endregion
        }

        /// <summary>
        /// Returns null for null or empty input, the category key for a registered name, and the
        /// Storage key otherwise. For example, "EDIT_NFS_FILE_SHARE" gives FileShare's key, ""
        /// gives null after a warning, and "edit_nfs_file_share" gives Storage's key after an
        /// error, because lookup is case-sensitive.
        /// </summary>
        public static string GetActionType(string actionType)
        {
            if (string.IsNullOrEmpty(actionType))
            {
                _logger.Warn("Action type is empty or null.");
                return null;
            }
            if (_actions.TryGetValue(actionType, out var actionDescriptor))
            {
                return NamesManager.GetPropertyNameKey(actionDescriptor.CommandType);
            }

            _logger.Error($"ActionDescriptor for actionType '{actionType}' not found");
            // Unknown names are not rejected: the caller receives the Storage key, and only the
            // log shows the miss.
            return NamesManager.GetPropertyNameKey(VSACommandType.Storage);
        }

        /// <summary>
        /// Uses the indexer, so registering the same name twice keeps the later category instead of
        /// throwing as Dictionary.Add would.
        /// </summary>
        private static void AddAction(string Name, VSACommandType commandType)
        {
            var actionDescriptor = new ActionDescriptor { Name = Name, CommandType = commandType };
            _actions[Name] = actionDescriptor;
        }
    }
}
