/*
 * Defines public string constants that serve as command identifiers, grouped under summaries by
 * area: widgets and notifications, pools, physical disks, cluster, virtual disks, storage volumes,
 * network, monitoring, license, events, zero day wizard, power, system services, users and roles,
 * tasks, logs, file shares, backups, VTL devices, appliance configuration and storage-wide locks.
 * Each value is a compile-time constant, so it is copied into every assembly that references it,
 * and a changed value reaches another assembly only when that assembly is rebuilt. Most values
 * equal their constant's name, but several differ, and in each case the string value, not the
 * name, is the identifier. The class holds no state.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    public class VSAPlaginCommands
    {
        /// <summary>
        /// Запросы
        /// </summary>
        public const string GetWidgets = "GetWidgets"; // Идентификатор команды запроса списка виджетов.

        /// <summary>
        /// Уведомления
        /// </summary>
        public const string NotificationVersion = "NotificationVersion"; // Идентификатор команды уведомлении о изменении версии ЭС. 

        /// <summary>
        /// Управление пулами.
        /// </summary>
        public const string GetStoragePools = "GetStoragePools";
        /// <summary>
        /// Each group summary is XML documentation only for the constant right after it; the
        /// constants that follow, like this one, have no documentation of their own.
        /// </summary>
        public const string CreatePools = "CreatePools";
        public const string EditPool = "EditPool";
        public const string RebuildPool = "RebuildPool";
        public const string DeletePool = "DeletePool";
        public const string GetPoolsAvailableProfiles = "GetPoolsAvailableProfiles";
        /// <summary>
        /// The value is the shorter GetPoolProfile rather than the constant's name, so anything
        /// matching on the string sees GetPoolProfile.
        /// </summary>
        public const string GetPoolProfileBasedAvailableConfigurations = "GetPoolProfile";

        /// <summary>
        /// Управление физическими дисками.
        /// </summary>
        public const string GetPhysicalDisks = "GetPhysicalDisks";
        /// <summary>
        /// Rescan, wipe and delete commands for physical disks all use values identical to their
        /// names.
        /// </summary>
        public const string RescanPhysicalDisks = "RescanPhysicalDisks";
        public const string WipeDisks = "WipeDisks";
        public const string DeleteDisks = "DeleteDisks";

        /// <summary>
        /// Работа с кластером.
        /// </summary>
        public const string JoinRequest = "JoinRequest";
        /// <summary>
        /// The cluster group covers join requests, settings and tokens, adding and deleting
        /// appliances, listing nodes, reboot state, compatibility and connectivity checks, and
        /// storage data updates.
        /// </summary>
        public const string AddStorageAppliance = "AddStorageAppliance";
        public const string GetStorageNodes = "GetStorageNodes";
        public const string GetLocalNodeNeedRebootState = "GetLocalNodeNeedRebootState";
        public const string GetJoinSettings = "GetJoinSettings";
        public const string GetJoinPartnerToken = "GetJoinPartnerToken";
        public const string CheckCompatibilty = "CheckCompatibilty";
        public const string FixConnectivity = "FixConnectivity";
        public const string DeleteStorageAppliance = "DeleteStorageAppliance";
        public const string UpdateStorageData = "UpdateStorageData";

        /// <summary>
        /// Управление виртуальными дисками.
        /// </summary>
        public const string GetVirtualVolumes = "GetVirtualVolumes";
        /// <summary>
        /// ValidateNodes is listed under the virtual disk summary; its value equals its name like
        /// the rest of this group.
        /// </summary>
        public const string ValidateNodes = "ValidateNodes";
        public const string CreateVirtualVolume = "CreateVirtualVolume";
        /// <summary>
        /// Nvmf identifiers exist for plain and HA volume creation and for creating and removing an
        /// HA partner, separate from the HA partner commands further down.
        /// </summary>
        public const string CreateNvmfVirtualVolume = "CreateNvmfVirtualVolume";
        public const string CreateHaNvmfVirtualVolume = "CreateHaNvmfVirtualVolume";
        public const string CreateHaNvmfPartner = "CreateHaNvmfPartner";
        public const string RemoveHaNvmfPartner = "RemoveHaNvmfPartner";
        public const string CreateHaVirtualDisk = "CreateHaVirtualDisk";
        /// <summary>
        /// Register and Complete identifiers form a pair for the same Iscsi HA creation task.
        /// </summary>
        public const string RegisterIscsiHaCreationTask = "RegisterIscsiHaCreationTask";
        public const string CompleteIscsiHaCreationTask = "CompleteIscsiHaCreationTask";
        /// <summary>
        /// Two channel identifiers: one for HA communication channels and one for the partner's HA
        /// communication channels.
        /// </summary>
        public const string ChangeHaCommunicationChannels = "ChangeHaCommunicationChannels";
        public const string ChangePartnerHaCommunicationChannels = "ChangePartnerHaCommunicationChannels";
        public const string EditMaintenanceMode = "EditMaintenanceMode";
        public const string EditHaSynchronizationPriority = "EditHaSynchronizationPriority";
        public const string HaSynchronization = "HaSynchronization";
        public const string MarkAsSynchronization = "MarkAsSynchronization";
        /// <summary>
        /// RemoveHaPartner and AddHaPartner carry their own values, distinct from
        /// CreateHaNvmfPartner and RemoveHaNvmfPartner above.
        /// </summary>
        public const string RemoveHaPartner = "RemoveHaPartner";
        public const string AddHaPartner = "AddHaPartner";
        public const string DeleteVirtualVolume = "DeleteVirtualVolume";
        public const string EditVirtualVolume = "EditVirtualVolume";
        public const string ChangeHaSyncStrategy = "ChangeHaSyncStrategy";

        /// <summary>
        /// Управление хранилищами.
        /// </summary>
        public const string GetStorageVolumes = "GetStorageVolumes";
        /// <summary>
        /// Storage volume commands also cover access rights, assigning a user to a volume and the
        /// user SSH configuration, each with a value equal to its name.
        /// </summary>
        public const string CreateStorageVolume = "CreateStorageVolume";
        public const string EditStorageVolume = "EditStorageVolume";
        public const string DeleteStorageVolume = "DeleteStorageVolume";
        public const string GetVolumesInfo = "GetVolumesInfo";
        public const string ChangeAccessRights = "ChangeAccessRights";
        public const string AssignUserToStorageVolume = "AssignUserToStorageVolume";
        public const string ChangeUserSshConfig = "ChangeUserSshConfig";

        /// <summary>
        /// Сетевая конфигурация.
        /// </summary>
        public const string GetSpdkSettings = "GetSpdkSettings";
        /// <summary>
        /// The network group starts with reading, changing and preparing Spdk settings, then
        /// queries node network, Rdma support and the management adapter.
        /// </summary>
        public const string ChangeSpdkSettings = "ChangeSpdkSettings";
        public const string PrepareSpdkEnvironment = "PrepareSpdkEnvironment";
        public const string GetNodeNetwork = "GetNodeNetwork";
        public const string GetRdmaSupport = "GetRdmaSupport";
        public const string GetManagementAdapter = "GetManagementAdapter";
        public const string ValidateHaNetworkConfig = "ValidateHaNetworkConfig";
        /// <summary>
        /// Prepare, Validate and Rollback identifiers share the HaLocalNodeNetwork suffix, naming
        /// three steps for the same target.
        /// </summary>
        public const string PrepareHaLocalNodeNetwork = "PrepareHaLocalNodeNetwork";
        public const string ValidateHaLocalNodeNetwork = "ValidateHaLocalNodeNetwork";
        public const string RollbackHaLocalNodeNetwork = "RollbackHaLocalNodeNetwork";
        public const string ChangeNodesNetworkAdapterSettings = "ChangeNodesNetworkAdapterSettings";

        /// <summary>
        /// Мониторинг.
        /// </summary>
        public const string GetResourceStatistic = "GetResourceStatistic";
        /// <summary>
        /// Time zone and host network settings changes are grouped under the monitoring summary,
        /// next to GetResourceStatistic.
        /// </summary>
        public const string ChangeTimeZoneSettings = "ChangeTimeZoneSettings";
        public const string ChangeHostNetworkSettings = "ChangeHostNetworkSettings";

        /// <summary>
        /// Лицензия.
        /// </summary>
        public const string GetLicenseInfo = "GetLicenseInfo";
        public const string ActivateLicense = "ActivateLicense";

        /// <summary>
        /// Журнал событий.
        /// </summary>
        public const string GetStorageAlerts = "GetStorageAlerts";
        /// <summary>
        /// GetEvents and GetPagedEvents are separate identifiers, matching the GetTasks and
        /// GetPagedTasks pair in the task console group.
        /// </summary>
        public const string GetEvents = "GetEvents";
        public const string GetPagedEvents = "GetPagedEvents";

        /// <summary>
        /// Zero day wizard
        /// </summary>
        public const string RunZeroDayWizard = "RunZeroDayWizard";
        public const string ResetZeroDayWizard = "ResetZeroDayWizard";

        /// <summary>
        /// Power.
        /// </summary>
        public const string ChangePowerStateOff = "PowerOff";
        /// <summary>
        /// Power values drop the ChangeState part of the names: ChangePowerStateOff is PowerOff and
        /// ChangePowerStateReset is PowerReset.
        /// </summary>
        public const string ChangePowerStateReset = "PowerReset";

        /// <summary>
        /// System Service management
        /// </summary>
        public const string GetSystemServices = "GetSystemServices";
        public const string ChangeServiceState = "ChangeServiceState";

        /// <summary>
        /// Управление журналом событий.
        /// </summary>
        public const string CreateEvent = "CreateEvent";

        /// <summary>
        /// Пользователи и роли.
        /// </summary>
        public const string CreateUser = "CreateUser";
        public const string CreatePrivilegedUser = "CreatePrivilegedUser";
        public const string RemoveUsers = "RemoveUsers";
        public const string EditUser = "EditUser";
        public const string EditPrivilegedUser = "EditPrivilegedUser";
        /// <summary>
        /// String here is System.String, brought in by using System, so these constants have the
        /// same type as the ones declared with string.
        /// </summary>
        public const String GetUsers = "GetUsers";
        public const String GetUser = "GetUser";
        public const string GetGroups = "GetGroups";
        public const string CreateAccessGroup = "CreateAccessGroup";
        public const string EditAccessGroup = "EditAccessGroup";
        /// <summary>
        /// The plural constant RemoveAccessGroups carries the singular value RemoveAccessGroup.
        /// </summary>
        public const string RemoveAccessGroups = "RemoveAccessGroup";
        public const string ChangeUserAccess = "ChangeUserAccess";
        /// <summary>
        /// RegisterUserAccessRules and UnregisterUserAccessRules form a register and unregister
        /// pair.
        /// </summary>
        public const string RegisterUserAccessRules = "RegisterUserAccessRules";
        public const string UnregisterUserAccessRules = "UnregisterUserAccessRules";
        public const string GetRoles = "GetRoles";
        public const string GetPermissions = "GetPermissions";
        public const string UserContainsAnyRole = "UserContainsAnyRole";

        /// <summary>
        /// Консоль задач.
        /// </summary>
        public const string GetTasks = "GetTasks";
        /// <summary>
        /// The task console offers a paged list, a single task lookup and cancellation alongside
        /// GetTasks.
        /// </summary>
        public const string GetPagedTasks = "GetPagedTasks";
        public const string GetTask = "GetTask";
        public const string CancelTask = "CancelTask";

        /// <summary>
        /// Загрузка лога.
        /// </summary>
        public const string ZipAndSaveLogs = "ZipAndSaveLogs";
        /// <summary>
        /// Изменение настроек логов.
        /// </summary>
        public const string SetLogsSettings = "SetLogsSettings";
        /// <summary>
        /// Запрос параметров логов.
        /// </summary>
        public const string GetLogsSettings = "GetLogsSettings";

        /// <summary>
        /// Получить доступных пользователей.
        /// </summary>
        public const string GetAvailableUsersSMB = "GetAvailableUsersSMB";

        /// <summary>
        /// Общие папки.
        /// </summary>
        public const string GetFileSharesDefaults = "GetFileSharesDefaults";
        /// <summary>
        /// SMB and NFS have separate get, create and update identifiers, while RemoveFileShare and
        /// ReservateFileShare carry no protocol suffix.
        /// </summary>
        public const string GetFileShares = "GetFileShares";
        public const string GetFileShareSMB = "GetFileShareSMB";
        public const string GetFileShareNFS = "GetFileShareNFS";
        public const string CreateFileShareSMB = "CreateFileShareSMB";
        public const string CreateFileShareNFS = "CreateFileShareNFS";
        public const string UpdateFileShareSMB = "UpdateFileShareSMB";
        public const string UpdateFileShareNFS = "UpdateFileShareNFS";
        public const string RemoveFileShare = "RemoveFileShare";
        public const string ReservateFileShare = "ReservateFileShare";

        /// <summary>
        /// Резервные копии.
        /// </summary>
        public const string HasFileShareReservationsSMB = "GetFileShareReservationsSMB";
        /// <summary>
        /// Constants named Has carry values that begin with Get: HasFileShareReservationsSMB is
        /// GetFileShareReservationsSMB and this one is GetFileShareReservationsNFS.
        /// </summary>
        public const string HasFileShareReservationsNFS = "GetFileShareReservationsNFS";
        public const string RemoveFileShareReservation = "RemoveFileShareReservation";

        /// <summary>
        /// Управление VTL устройствами.
        /// </summary>
        public const string GetVTLDevices = "GetVTLDevices";
        /// <summary>
        /// AddVtlTape carries the value CreateVTLTape; casing is part of each value, so the Vtl and
        /// VTL spellings in this group are different strings.
        /// </summary>
        public const string AddVtlTape = "CreateVTLTape";
        public const string CreateVTLDevice = "CreateVTLDevice";
        public const string ChangeWriteProtectOfTape = "ChangeWriteProtectOfTape";
        public const string MoveVTLTape = "MoveVTLTape";
        public const string DeleteVtlTapes = "DeleteVtlTapes";
        public const string DeleteVTLDevice = "DeleteVTLDevice";

        /// <summary>
        /// Управление хранилищами
        /// </summary>
        public const string GetApplianceConfig = "GetApplianceConfig";
        /// <summary>
        /// GetApplianceConfig and ImportApplianceConfig sit under a summary worded like the storage
        /// volume summary above, with values equal to their names.
        /// </summary>
        public const string ImportApplianceConfig = "ImportApplianceConfig";

        #region API Методы, отвечающие за глобальные глобальные операции на хранилище 

        /// <summary>
        /// AcquireLock and ReleaseLock are the only constants inside the region, which groups them
        /// for the editor and has no effect on the values.
        /// </summary>
        public const string AcquireLock = "AcquireLock";
        public const string ReleaseLock = "ReleaseLock";

        #endregion
    }
}
