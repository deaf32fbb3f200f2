/*
 * Manages SMB and NFS file shares on the local Linux node by running Python management scripts and
 * shell commands, and keeps SMB user accounts in step with local user events. For each share
 * operation, the mapped parameters are serialized to JSON and fed on standard input to a script
 * through ExecuteScriptRequest. The JSON status in the script's output then becomes either a
 * result object or a FileShareManagerException whose code comes from a per-operation error map.
 * Share listings come from two auto-updating caches, one for managed shares and one for local
 * shares. GetUnitedSharesInfo merges them with records kept in the plugin's persistent storage, so
 * shares the scripts no longer report still appear. User, permission and hostname events are
 * handled on background tasks serialized by one lock, each calling pdbedit, usermod, gpasswd or a
 * script.
 */
using AccountProvider.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Common.Storage;
using LanroLia.Library.Utils.ShellPiped.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using LanroLia.Storage.Management;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using VSAFileShareModels = RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using HostnameChangedArgs = LanroLia.Storage.Management.NetworkManagement.Interfaces.HostnameChangedArgs;

namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement
{
    #region Local_Scripted_Manager
    /// <summary>
    /// Implements both the share manager contract and the event publisher contract, so callers
    /// subscribe to OnFileShareAdded and OnFileShareRemoved on this same object. Public methods
    /// block the calling thread while scripts run. They wait on async storage and user-controller
    /// calls with GetAwaiter().GetResult() instead of awaiting them.
    /// </summary>
    internal class FileShareLocalScriptedManager : IFileSharesManager, IFileSharesEventPublisher
    {
        /// File share local manager for linux using scripts

        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        /// <summary>
        /// Maps between plugin DTOs, the script-side models serialized to and from JSON, and
        /// persisted share entities; requests, script results and stored records all pass through
        /// it.
        /// </summary>
        protected IModelsMapper _mapper;
        /// <summary>
        /// Source of the local storage appliance, whose Id, HostName and volume list fill node,
        /// owner and volume fields on shares and on SMB user parameters.
        /// </summary>
        protected IStorageManager _storageManager;

        /// <summary>
        /// Supplies user access data and the user events subscribed in the constructor; nothing in
        /// this class unsubscribes from them.
        /// </summary>
        protected ILocalUserController _localUserController;
        /// <summary>
        /// Lock object held by ExecuteEventAciton so that only one user or hostname action runs its
        /// shell commands at a time.
        /// </summary>
        protected object _userEventSynch;
        /// <summary>
        /// Both events start with an empty delegate, so raising them works even when no one has
        /// subscribed.
        /// </summary>
        public event Action OnFileShareAdded = () => { };
        public event Action OnFileShareRemoved = () => { };

        #region Error comparrisson constants
        /// <summary>
        /// Error maps translate the numeric code a failing script reports into a DtoFileShareFinal;
        /// any code absent from the map passed in becomes INTERNAL_ERROR in ExecuteScriptRequest.
        /// This common map serves reads, updates, reservation checks and removal, and the SMB user
        /// scripts.
        /// </summary>
        private static readonly Dictionary<int, DtoFileShareFinal> MAP_COMMON = new Dictionary<int, DtoFileShareFinal>()
        {
            /// sudo rights
            { 500, DtoFileShareFinal.INTERNAL_ERROR },
            /// no sudo password
            { 400, DtoFileShareFinal.INVALID_ARGUMENT },
            /// path not exists
            { 404, DtoFileShareFinal.NOT_FOUND },
            /// unknown property
            { 405, DtoFileShareFinal.NOT_SUPPORTED }
        };

        /// <summary>
        /// Used for share creation; here 409 means the share already exists and 405 maps to
        /// ORPHANED_RESOURCES instead of NOT_SUPPORTED.
        /// </summary>
        private static readonly Dictionary<int, DtoFileShareFinal> MAP_CREATE = new Dictionary<int, DtoFileShareFinal>()
        {
            /// sudo rights
            { 500, DtoFileShareFinal.INTERNAL_ERROR },
            /// no sudo password
            { 400, DtoFileShareFinal.INVALID_ARGUMENT },
            /// path exists
            { 409, DtoFileShareFinal.ALREADY_EXISTS },
            /// unknown property
            { 405, DtoFileShareFinal.ORPHANED_RESOURCES },
            /// success exit code
            { 202, DtoFileShareFinal.NO_ERROR }
        };

        /// <summary>
        /// Used for share deletion, where 409 reports a share that is still in use.
        /// </summary>
        private static readonly Dictionary<int, DtoFileShareFinal> MAP_DELETE = new Dictionary<int, DtoFileShareFinal>()
        {
            /// sudo rights
            { 500, DtoFileShareFinal.INTERNAL_ERROR },
            /// no sudo password
            { 400, DtoFileShareFinal.INVALID_ARGUMENT },
            /// path not exists
            { 404, DtoFileShareFinal.NOT_FOUND },
            /// share in use
            { 409, DtoFileShareFinal.IN_USE },
            /// unknown property
            { 405, DtoFileShareFinal.ORPHANED_RESOURCES },
            /// success exit code
            { 202, DtoFileShareFinal.NO_ERROR }
        };

        /// <summary>
        /// Used when making a reservation, where 409 means a reservation already exists.
        /// </summary>
        private static readonly Dictionary<int, DtoFileShareFinal> MAP_RESERVE = new Dictionary<int, DtoFileShareFinal>()
        {
            /// sudo rights
            { 500, DtoFileShareFinal.INTERNAL_ERROR },
            /// no sudo password
            { 400, DtoFileShareFinal.INVALID_ARGUMENT },
            /// unknown property
            { 405, DtoFileShareFinal.NOT_SUPPORTED },
            /// reservation exists
            { 409, DtoFileShareFinal.ALREADY_RESERVED }
        };

        /// <summary>
        /// Only code 500 is listed for the SMB config edit, so every other failure code from that
        /// script also ends as INTERNAL_ERROR.
        /// </summary>
        private static readonly Dictionary<int, DtoFileShareFinal> MAP_EDIT_SMB_CONFIG = new Dictionary<int, DtoFileShareFinal>()
        {
            /// sudo rights
            { 500, DtoFileShareFinal.INTERNAL_ERROR }
        };

        /// <summary>
        /// Shape of the check_reserve result object; Newtonsoft.Json honors DataContract, so only
        /// the two DataMember properties are bound from the script's first result object.
        /// </summary>
        [DataContract()]
        private class ReservationStateInfo
        {
            [DataMember(Name = "SMB")]
            public bool SMB { get; set; }

            [DataMember(Name = "NFS")]
            public bool NFS { get; set; }
        }
        #endregion

        #region Error/info contant texts

        /// <summary>
        /// Message helpers that take the share ID or an inner message; the exceptions built with
        /// them carry these texts to callers.
        /// </summary>
        private static string ERR_NOT_FOUND(string shareId)
        {
            return $"Share {shareId} not found";
        }

        private static string ERR_EXECUTION(string msg)
        {
            return $"Script execution finished with error. {msg}";
        }

        private static string ERR_COMMAND_EXECUTION(string msg)
        {
            return $"Shell command execution finished with error. {msg}";
        }

        /// <summary>
        /// Used when a script's output has no parsable status or no result object to read.
        /// </summary>
        private const string ERR_NO_VALID_OUTPUT = "Script returned no valid output";
        /// <summary>
        /// Used when the status reports failure but the error entry is missing or cannot be read.
        /// </summary>
        private const string ERR_NO_VALID_ERROR = $"Script failed but doesn't return valid error information";

        private static string ERR_PERSISTENCE(string msg)
        {
            return $"Database operation finished with error. {msg}";
        }

        private static string ERR_INCOMPLETE_SHARE_INFO(string msg)
        {
            return $"Failed to fill-in share information. {msg}";
        }

        #endregion

        #region Timeouts constants
        /// <summary>
        /// Timeout for read-type scripts, the SMB config edit and the pdbedit, usermod and gpasswd
        /// commands.
        /// </summary>
        private const int WAIT_SCRIPT_DEFAULT_MSEC = 22000;
        /// <summary>
        /// Timeout for scripts that create or update shares, change reservations or rename and
        /// delete SMB users.
        /// </summary>
        private const int WAIT_SCRIPT_CHANGE_MSEC = 27000;
        /// <summary>
        /// Only share deletion uses this longer limit of two minutes.
        /// </summary>
        private const int LONG_WAIT_SCRIPT_CHANGE_MSEC = 120000;
        /// <summary>
        /// Refresh period handed to both share caches in the constructor.
        /// </summary>
        private const int PERIOD_GET_SHARES_MSEC = 59000;
        #endregion

        #region Paths and names of script file
        /// <summary>
        /// Script paths are built on this base; ExecuteScriptRequest swaps the base for
        /// _scriptsPath and keeps the rest, so every script constant must start with
        /// BASE_SCRIPT_PATH for the substring to cut correctly.
        /// </summary>
        private const string BASE_SCRIPT_PATH = "/opt/miverel/miverel-mgmt-scripts/fileservices";
        private const string GET_DEFAULTS = $"{BASE_SCRIPT_PATH}/get_defaults.py";
        private const string GET_FILE_SHARES = $"{BASE_SCRIPT_PATH}/get_shares_list.py";
        private const string GET_LOCAL_SHARES = $"{BASE_SCRIPT_PATH}/get_local_shares.py";
        private const string CREATE_SHARE = $"{BASE_SCRIPT_PATH}/create_share.py";
        private const string DELETE_SHARE = $"{BASE_SCRIPT_PATH}/delete_share.py";
        private const string UPDATE_SHARE = $"{BASE_SCRIPT_PATH}/update_share.py";
        private const string MAKE_RESERVE = $"{BASE_SCRIPT_PATH}/create_reserve.py";
        private const string CHECK_RESERVE = $"{BASE_SCRIPT_PATH}/check_reserve.py";
        private const string DELETE_RESERVE = $"{BASE_SCRIPT_PATH}/delete_reserve.py";

        /// <summary>
        /// Scripts used by the SMB user and hostname handlers rather than by share operations.
        /// </summary>
        private const string EDIT_SMB_CONFIG = $"{BASE_SCRIPT_PATH}/edit_smb_config.py";
        private const string RENAME_SMB_USER = $"{BASE_SCRIPT_PATH}/rename_smb_user.py";
        private const string DELETE_SMB_USER = $"{BASE_SCRIPT_PATH}/delete_smb_user.py";
        /// <summary>
        /// User group that grants access to SMB file shares
        /// </summary>
        private const string SMB_GROUP_NAME = "sambashare";
        #endregion

        /// <summary>
        /// Cached entity that contains file share information.
        /// </summary>
        private ObjectCache<SharesInfo> _sharesCache;

        /// <summary>
        /// Cached entity that contains temporary file share information.
        /// </summary>
        private ObjectCache<LocalSharesInfo> _localSharesCache;

        /// <summary>
        /// Storage for saving plugin persisten data.
        /// </summary>
        private LanroLia.Common.Storage.IPersistStorage _pluginPersistStorage;

        /// <summary>
        /// Folder the scripts are run from (setting FileServices:ScriptsPath, BASE_SCRIPT_PATH by default).
        /// </summary>
        private readonly string _scriptsPath;

        #region Helper wrappers
        /// <summary>
        /// Cache payloads carry the exception from a failed refresh instead of throwing, so a
        /// failing script leaves an object that readers inspect and rethrow.
        /// </summary>
        private abstract class FailableInfo
        {
            public Exception Error { get; set; }
        }

        /// <summary>
        /// Managed shares from the get_shares_list script, already mapped to DTOs and split by
        /// type.
        /// </summary>
        private class SharesInfo : FailableInfo
        {
            public List<DtoFileShareInfoSMB> SMBs { get; } = new List<DtoFileShareInfoSMB>();
            public List<DtoFileShareInfoNFS> NFSs { get; } = new List<DtoFileShareInfoNFS>();
        }

        /// <summary>
        /// Local shares from get_local_shares, with volume and pool filled in where they could be
        /// resolved.
        /// </summary>
        private class LocalSharesInfo : FailableInfo
        {
            public List<DtoFileShareLocalInfo> Locals { get; } = new List<DtoFileShareLocalInfo>();
        }
        #endregion

        #region Default constructor
        /// <summary>
        /// Wires the user and hostname handlers and builds both caches with their update delegates;
        /// a null scriptsPath keeps BASE_SCRIPT_PATH as the script folder.
        /// </summary>
        public FileShareLocalScriptedManager(
            IStorageManager storageManager,
            IModelsMapper mapper,
            ILocalUserController localUserController,
            LanroLia.Storage.Management.NetworkManagement.Interfaces.INetworkEvents networkEvents,
            LanroLia.Common.Storage.IPersistStorage pluginPersistStorage,
            string scriptsPath = null
            )
        {
            _scriptsPath = scriptsPath ?? BASE_SCRIPT_PATH;
            _userEventSynch = new object();
            _storageManager = storageManager;
            _mapper = mapper;
            _localUserController = localUserController;
            // Handlers attached here stay attached for the lifetime of the controller; each one
            // returns quickly and only queues its work through ExecuteEventAciton.
            _localUserController.UserAdded += OnUserAdded;
            _localUserController.UserRemoved += OnUserRemoved;
            _localUserController.UserChanged += OnUserChangged;
            _localUserController.PermissionsChanged += OnUserPermissionsChanged;
            networkEvents.HostnameChanged += OnHostnameChangged;
            // Each cache starts from an empty info object and is given its update delegate, the 59
            // s period and AUTOUPDATE mode; the delegates catch every exception and store it in
            // Error rather than throwing into the cache.
            _sharesCache = new ObjectCache<SharesInfo>(new SharesInfo(), UpdateSharesLists, PERIOD_GET_SHARES_MSEC, CacheUpdateMethod.AUTOUPDATE);
            _localSharesCache = new ObjectCache<LocalSharesInfo>(new LocalSharesInfo(), UpdateLocalSharesList, PERIOD_GET_SHARES_MSEC, CacheUpdateMethod.AUTOUPDATE);
            _pluginPersistStorage = pluginPersistStorage;
        }
        #endregion

        /// <summary>
        /// Publishes Creation of a reservation
        /// </summary>
        /// <param name="fileShareReservationParams"></param>
        /// <returns></returns>
        public virtual DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, LanroLia.Common.Command.ICommandContext context)
        {
            // The DTO is mapped to the script-side reservation model first, and that model is what
            // gets serialized and piped to the script.
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareReservationParams>(pars));
            // A 409 from the script surfaces as ALREADY_RESERVED through MAP_RESERVE; the caches
            // are not refreshed after a reservation.
            var convinfo = ExecuteScriptRequest(MAKE_RESERVE, WAIT_SCRIPT_CHANGE_MSEC, MAP_RESERVE, jparams);
            // Only the first result object is read; an empty result throws INTERNAL_ERROR.
            return ParseReservationInfo(convinfo);
        }

        /// <summary>
        /// Tries to remove current reservation
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public virtual void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, LanroLia.Common.Command.ICommandContext context)
        {
            // Removal reads no result object; any script failure surfaces as the exception from
            // ExecuteScriptRequest, and the caches are not refreshed.
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareReservationDeleteParams>(pars));
            ExecuteScriptRequest(DELETE_RESERVE, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, jparams);
        }

        /// <summary>
        /// Updates SMB share
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, LanroLia.Common.Command.ICommandContext context)
        {
            // The stored record is read before the script runs so its name can be compared with
            // the requested one after the update succeeds.
            var curRecord = GetFileShareRecord(pars.FileShareUid);
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareUpdateParamsSMB>(pars));
            var convinfo = ExecuteScriptRequest(UPDATE_SHARE, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, jparams);
            var rinfoSmb = ParseFileShareInfoSMB(convinfo);

            // When the name changes, the old record is deleted rather than edited; the next
            // GetUnitedSharesInfo finds the live share without a record and saves a new one under
            // the new name. A null record (not stored, or a failed read) skips this.
            if (curRecord != null && curRecord.Name != pars.FileShareName)
            {
                RemoveFileShareRecord(pars.FileShareUid);
            }

            // Both caches are asked to refresh after the record change so later listings do not
            // rely on script output read before the update.
            UpdateSharesCaches();

            return rinfoSmb;
        }

        /// <summary>
        /// Updates NFS share
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, LanroLia.Common.Command.ICommandContext context)
        {
            // Same flow as UpdateFileShareSMB, with the NFS script model and NFS result parser.
            var curRecord = GetFileShareRecord(pars.FileShareUid);
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareUpdateParamsNFS>(pars));
            var convinfo = ExecuteScriptRequest(UPDATE_SHARE, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, jparams);
            var rinfoNfs = ParseFileShareInfoNFS(convinfo);

            if (curRecord != null && curRecord.Name != pars.FileShareName)
            {
                RemoveFileShareRecord(pars.FileShareUid);
            }

            UpdateSharesCaches();

            return rinfoNfs;
        }

        /// <summary>
        /// Checks if the SMB have any reservations
        /// </summary>
        /// <param name="fileShareReservationParams"></param>
        /// <returns></returns>
        public virtual bool HasFileShareReservationsSMB(string nodeId, LanroLia.Common.Command.ICommandContext context)
        {
            // The nodeId argument is not used; check_reserve reports both protocols in one object
            // and only its SMB flag is returned.
            var infosCR = ExecuteScriptRequest(CHECK_RESERVE, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, null);
            return ParseReservationStateInfo(infosCR).SMB;
        }

        /// <summary>
        /// Checks if the NFS have any reservations
        /// </summary>
        /// <param name="fileShareReservationParams"></param>
        /// <returns></returns>
        public virtual bool HasFileShareReservationsNFS(string nodeId, LanroLia.Common.Command.ICommandContext context)
        {
            // Runs check_reserve again instead of sharing a result with the SMB query; only the
            // NFS flag is returned.
            var infosCR = ExecuteScriptRequest(CHECK_RESERVE, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, null);
            return ParseReservationStateInfo(infosCR).NFS;
        }

        /// <summary>
        /// Removes the share or record form the DB otherwise
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public virtual void RemoveFileShare(DtoFileShareDeleteParams pars, LanroLia.Common.Command.ICommandContext context)
        {
            try
            {
                // A missing record or a failed storage read gives null, which still leads to the
                // delete script.
                var curRecord = GetFileShareRecord(pars.FileShareUid);

                if (curRecord == null || curRecord.State != PluginPersist.Entities.DtoPersistFileShareState.ERROR)
                {
                    // state ERROR means that the file share is not exist in the system due to any error. 
                    // removing this share is not needed.
                    var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareDeleteParams>(pars));
                    // Deletion gets the longest timeout; a 409 reply becomes IN_USE through
                    // MAP_DELETE.
                    ExecuteScriptRequest(DELETE_SHARE, LONG_WAIT_SCRIPT_CHANGE_MSEC, MAP_DELETE, jparams);
                }

                // The caches refresh before the record is dropped, and the Removed event fires
                // only after both steps.
                UpdateSharesCaches();
                RemoveFileShareRecord(pars.FileShareUid);

                RaiseFileShareRemovedEvent();
            }
            catch
            {
                // A forced delete still drops the record and raises the event when the script or
                // an earlier step fails. The original exception is rethrown either way, so callers
                // see the failure even though the record is already gone.
                if (pars.Forced)
                {
                    UpdateSharesCaches();
                    RemoveFileShareRecord(pars.FileShareUid);

                    RaiseFileShareRemovedEvent();
                }
                throw;
            }
        }

        /// <summary>
        /// Creats SMB share
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoSMB CreateFileShareSMB(DtoFileShareCreateParamsSMB pars, LanroLia.Common.Command.ICommandContext context)
        {
            // Order is script, parse, cache refresh, record save, event; a script or parse failure
            // throws before anything is stored or raised.
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareCreateParamsSMB>(pars));
            var convinfo = ExecuteScriptRequest(CREATE_SHARE, WAIT_SCRIPT_CHANGE_MSEC, MAP_CREATE, jparams);
            var rinfo = ParseFileShareInfoSMB(convinfo);
            UpdateSharesCaches();
            // SaveFileShareRecord logs and swallows storage errors, so the share is returned and
            // the event raised even when no record was written.
            SaveFileShareRecord(rinfo);
            RaiseFileShareAddedEvent();
            return rinfo;
        }

        /// <summary>
        /// Creats NFS share
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoNFS CreateFileShareNFS(DtoFileShareCreateParamsNFS pars, LanroLia.Common.Command.ICommandContext context)
        {
            // Same steps as CreateFileShareSMB with the NFS script model and parser.
            var jparams = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareCreateParamsNFS>(pars));
            var convinfo = ExecuteScriptRequest(CREATE_SHARE, WAIT_SCRIPT_CHANGE_MSEC, MAP_CREATE, jparams);
            var rinfo = ParseFileShareInfoNFS(convinfo);
            UpdateSharesCaches();
            SaveFileShareRecord(rinfo);
            RaiseFileShareAddedEvent();
            return rinfo;
        }

        /// <summary>
        /// Provides default values for new share creation
        /// </summary>
        /// <returns></returns>
        public virtual DtoFileShareDefaults GetFileShareDefaults(string nodeId, LanroLia.Common.Command.ICommandContext context)
        {
            // Takes the first result object of get_defaults and fails with INTERNAL_ERROR when the
            // script returns none.
            var defrespons = ExecuteScriptRequest(GET_DEFAULTS, WAIT_SCRIPT_DEFAULT_MSEC, MAP_COMMON, null).FirstOrDefault()?.ToObject<VSAFileShareModels.FileShareDefaults>()
                ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);

            var info = defrespons;
            return _mapper.Map<DtoFileShareDefaults>(info);
        }

        /// <summary>
        /// Provides list of available users for creation of SMB shares
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, LanroLia.Common.Command.ICommandContext context)
        {
            IEnumerable<DtoUserAccessData> users = null;

            try
            {
                // Uses the local appliance Id rather than nodeId and keeps only users
                // IsAllowedUseerSMB accepts; a null result from the controller stays null.
                users = _localUserController.GetUsersAccessDataAsync(_storageManager.LocalStorageAppliance.Id, context).GetAwaiter().GetResult()
                   ?.Where(u => IsAllowedUseerSMB(u)); //leave only allowed to be used ones
            }
            catch (Exception e)
            {
                // Failures are only logged, so callers get an empty list instead of an exception.
                _logger.Error($"Failed to get list of allowed SMB users. Error: {e.Message}");
            }

            // A null or failed lookup is mapped as an empty list.
            return _mapper.Map<IEnumerable<DtoUserInfoSMB>>(users?.ToList() ?? new List<DtoUserAccessData>());
        }
        /// <summary>
        /// Get file share list
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId,  LanroLia.Common.Command.ICommandContext context)
        {
            // SMB entries come first, then NFS; both lists include shares known only from stored
            // records that GetUnitedSharesInfo adds.
            var infoList = new List<DtoFileShareInfo>();
            (var smbInfo, var nfsInfo) = GetUnitedSharesInfo(context);
            infoList.AddRange(_mapper.Map<IEnumerable<DtoFileShareInfo>>(smbInfo));
            infoList.AddRange(_mapper.Map<IEnumerable<DtoFileShareInfo>>(nfsInfo));
            return infoList;
        }

        /// <summary>
        /// Get file share local list
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<DtoFileShareLocalInfo> GetLocalFileShares(LanroLia.Common.Command.ICommandContext context)
        {
            // Reads the local shares cache; a refresh error stored in it is rethrown here.
            var infoList = GetCachedLocalSharesInfo();
            return infoList;
        }

        /// <summary>
        /// Gets a specified SMB file share info
        /// </summary>
        /// <param name="shareId"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, LanroLia.Common.Command.ICommandContext context)
        {
            (var smbInfo, var nfsInfo) = GetUnitedSharesInfo(context);
            // The search runs over the merged list, so a share known only from its stored record,
            // for example in state Missing, is still found; an unknown ID throws NOT_FOUND.
            var info = smbInfo.Where(s => s.FileShareUid == shareId).FirstOrDefault();
            return info ?? throw new FileShareManagerException(DtoFileShareFinal.NOT_FOUND, ERR_NOT_FOUND(shareId));
        }

        /// <summary>
        /// Gets a specified NFS file share info
        /// </summary>
        /// <param name="shareId"></param>
        /// <returns></returns>
        public virtual DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, LanroLia.Common.Command.ICommandContext context)
        {
            (var smbInfo, var nfsInfo) = GetUnitedSharesInfo(context);
            // NFS counterpart of GetFileShareSMB; the full merge, including volume lookup, runs
            // even though only one share is wanted.
            var info = nfsInfo.Where(s => s.FileShareUid == shareId).FirstOrDefault();
            return info ?? throw new FileShareManagerException(DtoFileShareFinal.NOT_FOUND, ERR_NOT_FOUND(shareId));
        }

        #region Common helper functions

        /// <summary>
        /// Processes json response of reservation info from manager script and returns correct info object
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private DtoFileShareReservationInfo ParseReservationInfo(IEnumerable<JObject> infos)
        {
            // Script results are a list; reservation creation reports one object, and an empty
            // list or a null first entry throws INTERNAL_ERROR with ERR_NO_VALID_OUTPUT.
            var vreserve = infos.FirstOrDefault()?.ToObject<VSAFileShareModels.FileShareReservationInfo>()
                 ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);
            VSAFileShareModels.FileShareReservationInfo reserve = vreserve;
            return _mapper.Map<DtoFileShareReservationInfo>(reserve);
        }

        /// <summary>
        /// Processes json response of SMB share info from manager script and returns correct info object
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private DtoFileShareInfoSMB ParseFileShareInfoSMB(IEnumerable<JObject> infos)
        {
            // Only the first object is read and any further objects are ignored.
            var vshare = infos.FirstOrDefault()?.ToObject<VSAFileShareModels.FileShareInfoSMB>()
                 ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);
            VSAFileShareModels.FileShareInfoSMB share = vshare;
            return _mapper.Map<DtoFileShareInfoSMB>(share);
        }

        /// <summary>
        /// Processes json response of NFS share info from manager script and returns correct info object
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private DtoFileShareInfoNFS ParseFileShareInfoNFS(IEnumerable<JObject> infos)
        {
            // NFS counterpart of ParseFileShareInfoSMB with the same first-object rule.
            var vshare = infos.FirstOrDefault()?.ToObject<VSAFileShareModels.FileShareInfoNFS>()
                 ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);
            VSAFileShareModels.FileShareInfoNFS share = vshare;
            return _mapper.Map<DtoFileShareInfoNFS>(share);
        }

        /// <summary>
        /// Reads the SMB and NFS flags from the first check_reserve object; no object means
        /// INTERNAL_ERROR.
        /// </summary>
        private ReservationStateInfo ParseReservationStateInfo(IEnumerable<JObject> infos)
        {
            var infoCR = infos.FirstOrDefault()?.ToObject<ReservationStateInfo>()
                 ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);

            return infoCR;
        }

        /// <summary>
        /// Processes json response of file share infos from manager script and returns correct info objects
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private (IEnumerable<DtoFileShareInfoSMB>, IEnumerable<DtoFileShareInfoNFS>) ParseShareInfos(IEnumerable<JObject> infos)
        {
            // Items are sorted by their ObjectType discriminator: each object is read once as
            // TypedModel to learn its type and again as the matching share model.
            var smb = new List<VSAFileShareModels.FileShareInfoSMB>();
            var nfs = new List<VSAFileShareModels.FileShareInfoNFS>();
            // The input is copied to a List to use ForEach; a null input would throw here, but
            // ExecuteScriptRequest returns an empty list rather than null.
            var cinfos = new List<JObject>(infos);
            cinfos.ForEach(s => {
                try
                {
                    var type = ((JToken)s)?.ToObject<VSAFileShareModels.TypedModel>();
                    // Null entries and objects whose type matches neither SMB nor NFS are skipped
                    // without a log entry.
                    if (type?.ObjectType == VSAFileShareModels.FileShareInfoSMB.CurrentObjectType)
                    {
                        var share = ((JToken)s)?.ToObject<VSAFileShareModels.FileShareInfoSMB>();
                        
                        if (share != null)
                        {
                            smb.Add(share);
                        }
                    }
                    else if (type?.ObjectType == VSAFileShareModels.FileShareInfoNFS.CurrentObjectType)
                    {
                        var share = ((JToken)s)?.ToObject<VSAFileShareModels.FileShareInfoNFS>();
                        if (share != null)
                        {
                            nfs.Add(share);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // A malformed item is logged and skipped, so one bad entry does not drop the
                    // whole listing.
                    _logger.Error(ex, " ParseShareInfos error.");
                }
            });
            // Mapping to DTOs happens once on the collected lists after all items are read.
            return (_mapper.Map<IEnumerable<DtoFileShareInfoSMB>>((IEnumerable<VSAFileShareModels.FileShareInfoSMB>)smb),
                    _mapper.Map<IEnumerable<DtoFileShareInfoNFS>>((IEnumerable<VSAFileShareModels.FileShareInfoNFS>)nfs));
        }

        /// <summary>
        /// /// Processes json response of file share infos from manager script and returns correct info objects
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private IEnumerable<DtoFileShareLocalInfo> ParseLocalShareInfos(IEnumerable<JObject> infos)
        {
            // Local share items carry no type check; each one is read directly as
            // FileShareLocalInfo.
            var res = new List<VSAFileShareModels.FileShareLocalInfo>();
            var cinfos = new List<JObject>(infos);
            cinfos.ForEach(s => {
                try
                {
                    // A null item is turned into an exception so the empty catch skips it; parse
                    // errors are dropped without logging.
                    var share = ((JToken)s).ToObject<VSAFileShareModels.FileShareLocalInfo>() ?? throw new Exception();
                    res.Add(share);
                }
                catch { }
            });
            return _mapper.Map<IEnumerable<DtoFileShareLocalInfo>>((IEnumerable<VSAFileShareModels.FileShareLocalInfo>)res);
        }
        /// <summary>
        /// /// Process request of file share infos related to share operations and returns corresponding succesfull json or DtoFileShareFinal throwing error code
        /// </summary>
        /// <param name="cinfos"></param>
        /// <returns></returns>
        private IEnumerable<JObject> ExecuteScriptRequest(string scriptPath, int timeoutMs, Dictionary<int, DtoFileShareFinal> mapError, string param = null)
        {
            // Swaps the BASE_SCRIPT_PATH prefix for the configured folder: with _scriptsPath set
            // to /srv/fs, CREATE_SHARE becomes /srv/fs/create_share.py. The script path is then
            // the command line given to bash.
            scriptPath = _scriptsPath + scriptPath.Substring(BASE_SCRIPT_PATH.Length);
            var cmd = ShellHelper.CreateBashCommand($"{scriptPath}\n", TimeSpan.FromMilliseconds(timeoutMs), true, false);
            // The JSON parameters reach the script on standard input; parameterless calls pass
            // null.
            cmd.AddInput(param);
            _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {scriptPath}'. {(param != null ? param : string.Empty)}");

            // ShellCommandFailedException is logged and ignored, so the JSON status in the output
            // decides success rather than the process result; any other exception ends the call
            // with INTERNAL_ERROR and no detail.
            try
            {
                cmd.Execute();
            }
            catch (ShellCommandFailedException ex)
            {
                _logger.Debug(ERR_EXECUTION(ex.Message));
            }
            catch (Exception ex)
            {
                _logger.Debug(ERR_EXECUTION(ex.Message));
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_EXECUTION(string.Empty));
            }

            _logger.Debug($"Shell result: ExitCode {cmd.ExitCode}; Out '{cmd.Output}' ");

            //get status
            var status = JsonConvert.DeserializeObject<ShellStatusInfoBase>(cmd.Output)
                         ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT);
            // The status read above decides the branch: a null deserialization has already thrown
            // INTERNAL_ERROR, and any status other than Completed is handled as a failure.
            if (status.Status != ShellStatus.Completed)
            { //get error info
                try
                {
                    // The error entry is the first item of Result; a null output or a missing or
                    // empty Result throws ERR_NO_VALID_ERROR.
                    var err = (JsonConvert.DeserializeObject<ShellStatusInfo<ShellErrorInfo>>(cmd.Output)
                         ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_ERROR))
                         .Result?.FirstOrDefault()
                         ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_ERROR);
                    // Example: a 409 from delete_share with MAP_DELETE becomes IN_USE, while a 409
                    // from update_share with MAP_COMMON is not listed and becomes INTERNAL_ERROR.
                    // CustomData, when present, is appended to the message after a space.
                    if (mapError.ContainsKey(err.Code))
                    {
                        throw new FileShareManagerException(mapError[err.Code], err.Message + " " + (err.CustomData ?? string.Empty));
                    }
                    else
                    {
                        throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, err.Message + " " + (err.CustomData ?? string.Empty));
                    }
                }
                catch(Exception ex)
                {
                    // The catch only logs; every exception thrown in the try, including the mapped
                    // one, is rethrown with its code unchanged.
                    _logger.Debug(ERR_EXECUTION(ex.Message));
                    throw;
                }
            }

            //return results
            try
            {
                // On success the same output is read again with JObject results; a missing Result
                // gives an empty list, which the single-object parsers then reject with
                // INTERNAL_ERROR.
                return (JsonConvert.DeserializeObject<ShellStatusInfo<JObject>>(cmd.Output)
                         ?? throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_NO_VALID_OUTPUT)).Result
                       ?? new List<JObject>();
            }
            catch (Exception ex)
            {
                _logger.Debug(ERR_EXECUTION(ex.Message));
                throw;
            }
        }
        #endregion
        #region users management
        /// <summary>
        /// Queues the action on the thread pool and returns at once. The lock makes queued actions
        /// run one at a time, and any exception is discarded, so failures are visible only through
        /// the debug logs and event log entries the actions write.
        /// </summary>
        private void ExecuteEventAciton(Action action)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    lock (_userEventSynch)
                    {
                        action();
                    }
                }
                catch
                { }
            });
        }
        /// <summary>
        /// Writes the new hostname into the SMB configuration in the background; the event source
        /// is not blocked by the script.
        /// </summary>
        private void OnHostnameChangged(HostnameChangedArgs obj)
        {
            _logger.Info($"OnHostnameChangged: [Hostname: {obj.Hostname}]");
            ExecuteEventAciton(() =>
            {
                ChangeHostnameSMB(obj.Hostname);
            });
        }

        private void ChangeHostnameSMB(string hostname)
        {
            // ObjectType tells edit_smb_config which edit to perform; the JSON key names come from
            // the script-side model.
            var jparam = JsonConvert.SerializeObject(new VSAFileShareModels.FileShareEditSmbConfigParams
            {
                ObjectType = "edit_hostname_in_smb_config.1.0",
                Hostname = hostname
            });
            // Any failure here is thrown into ExecuteEventAciton, which discards it after the
            // debug log in ExecuteScriptRequest.
            ExecuteScriptRequest(EDIT_SMB_CONFIG, WAIT_SCRIPT_DEFAULT_MSEC, MAP_EDIT_SMB_CONFIG, jparam);
        }

        private void OnUserPermissionsChanged(PermissionsChangeEventArgs obj)
        {
            // Only linux users that exist and now hold at least one permission are considered. A
            // user who still qualifies for SMB is left alone, while one who no longer qualifies is
            // removed from SMB and from the SMB group.
            if (obj.User == null || UserIsNonSystem(obj.User))
                return;

            if (obj.CurrnetPermissions.Count() == 0)
                return;

            var localNodeId = _storageManager.LocalStorageAppliance.Id;
            var userAccessData = GetUserAccessData(obj.User, localNodeId);

            // Access data that cannot be fetched comes back null and skips the change, so a lookup
            // failure never removes an SMB user.
            if (userAccessData == null)
                return;

            if (IsAllowedUseerSMB(userAccessData))
                return;
            ExecuteEventAciton(() =>
            {
                // CleanGroup true also takes the user out of the sambashare group, unlike removal
                // on user deletion.
                RemoveUserSMB(new DtoFileShareUserRemoveParams
                {
                    NodeId = localNodeId,
                    Login = obj.User.Name,
                    CleanGroup = true,
                });
            });
        }
        private void OnUserChangged(UserChangedArgs<global::UserManagement.DTO.IUserIdentity> obj)
        {
            // Only linux users are mirrored, and only those IsAllowedUseerSMB accepts are updated
            // in SMB.
            if (UserIsNonSystem(obj.User))
                return;

            var localNodeId = _storageManager.LocalStorageAppliance.Id;
            var userAccessData = GetUserAccessData(obj.User, localNodeId);

            if (userAccessData == null)
                return;

            if (!IsAllowedUseerSMB(userAccessData))
                return;

            ExecuteEventAciton(() =>
            {
                // With OldName set this is a rename: Login carries the old name and NewLogin the
                // new one. Without it, NewLogin is null, which ChangeUserSMB treats as a password
                // change for the current name.
                ChangeUserSMB(new DtoFileShareUserChangeParams
                {
                    NodeId = _storageManager.LocalStorageAppliance.Id,
                    Login = obj.OldName == null ? obj.User.Name : obj.OldName,
                    NewLogin = obj.OldName == null ? null : obj.User.Name,
                    NewPassword = obj.NewPassword,
                });
            });
        }

        private void OnUserRemoved(UserRemovedEventArgs obj)
        {
            if (UserIsNonSystem(obj.User))
                return;

            // CleanGroup false deletes the SMB account but leaves group membership untouched.
            ExecuteEventAciton(() =>
            {
                RemoveUserSMB(new DtoFileShareUserRemoveParams
                {
                    NodeId = _storageManager.LocalStorageAppliance.Id,
                    Login = obj.User.Name,
                    CleanGroup = false,
                });
            });
        }

        private void OnUserAdded(UserAddedEventArgs obj)
        {
            if (obj.User == null || UserIsNonSystem(obj.User))
                return;

            // New linux users get an SMB account with the password from the event; unlike the
            // change handlers, no role check is made.
            ExecuteEventAciton(() =>
            {
                CreateUserSMB(new DtoFileShareUserCreateParams
                {
                    NodeId = _storageManager.LocalStorageAppliance.Id,
                    Login = obj.User.Name,
                    Password = obj.Password
                });
            });
        }

        private bool UserIsNonSystem(global::UserManagement.DTO.IUserIdentity user)
        {
            // Returns true for any user whose OriginSystem is not exactly "linux" (ordinal,
            // case-sensitive); every handler uses it to ignore such users.
            return user.OriginSystem != "linux";
        }

        /// <summary>
        /// Only users with Regular access modifiers and a GlobalAdmin or GlobalUser role qualify; a
        /// null role list means not allowed.
        /// </summary>
        private bool IsAllowedUseerSMB(DtoUserAccessData userInfo)
        {
            if (userInfo.ModifiersType != DtoAccessModifiersType.Regular)
            {
                return false;
            }

            // The roles checked by name are GlobalAdministrator and ConsoleUser; having either
            // among RolesLinkedToUser is enough.
            if (!(userInfo.RolesLinkedToUser?.Any(r => r.RoleName == DtoRoleType.GlobalAdministrator
                                           || r.RoleName == DtoRoleType.ConsoleUser) ?? false))
            {
                return false;
            }

            return true;
        }

        private DtoUserAccessData GetUserAccessData(global::UserManagement.DTO.IUserIdentity user, string nodeId)
        {
            try
            {
                // Blocks on the controller for this user's access data on the given node; errors
                // are logged and null is returned, which both callers treat as a reason to do
                // nothing.
                var udata = _localUserController.GetUserAccessDataAsync(new DtoUserNodeIdentity
                {
                    Id = user.Id,
                    Name = user.Name,
                    NodeId = nodeId,
                    OriginSystem = user.OriginSystem
                }, null).GetAwaiter();
                return udata.GetResult();
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to get user '{user.Name}' access info. Error: {e.Message}");
            }

            return null;
        }

        private static string QuoteShellArgument(string value)
        {
            // Wraps a value in single quotes for bash and closes the quote around each embedded
            // quote: it's becomes 'it'\''s', and null becomes ''.
            return $"'{(value ?? string.Empty).Replace("'", "'\\''")}'";
        }

        private void DefineUserCommand(string userName, string password, string id = null)
        {
            _logger.Debug($"Registering SMB user '{userName}'");
            try
            {
                // pdbedit -a adds the account and -t makes it read the password from standard
                // input. With id set, -U gives the account that SID, which ChangeUserSMB uses to
                // keep the identity across a rename.
                var command = id == null ? $"sudo pdbedit -a -t -u {QuoteShellArgument(userName)}" : $"sudo pdbedit -a -t -u {QuoteShellArgument(userName)} -U {QuoteShellArgument(id)}";
                var cmd = ShellHelper.CreateBashCommand($"{command}\n", TimeSpan.FromMilliseconds(WAIT_SCRIPT_DEFAULT_MSEC), true, false);
                // The password goes in twice, as entry and confirmation, through standard input
                // rather than on the command line.
                cmd.AddInputs(new[]{$"{password}\n", $"{password}\n"});
                _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {command}'");
                cmd.Execute();
                _logger.Debug($"Successfully registered SMB user '{userName}'");
            }
            catch(Exception e)
            {
                _logger.Debug(ERR_COMMAND_EXECUTION(e.Message));
                // All failures become INTERNAL_ERROR with an empty detail; the real message stays
                // in the debug log.
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_EXECUTION(string.Empty));
            }
        }
        
        private void AddUserToGroupCommand(string userName)
        {
            _logger.Debug($"Registering SMB user '{userName}' for group of SMB users");
            try
            {
                // usermod -a -G appends sambashare, so the user keeps every other group
                // membership.
                var command = $"sudo usermod -a -G {SMB_GROUP_NAME} {QuoteShellArgument(userName)}";
                var cmd = ShellHelper.CreateBashCommand($"{command}\n", TimeSpan.FromMilliseconds(WAIT_SCRIPT_DEFAULT_MSEC), true, false);
                _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {command}'");
                cmd.Execute();
                _logger.Debug($"Successfully registered '{userName}' for group of SMB users");
            }       
            catch(Exception e)
            {
                _logger.Debug(ERR_COMMAND_EXECUTION(e.Message));
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_EXECUTION(string.Empty));
            }
        }

        private void RemoveUserFromGroupCommand(string userName)
        {
            _logger.Debug($"Removing SMB user '{userName}' for group of SMB users");            
            try
            {
                // gpasswd -d removes this one user from sambashare and leaves other members in
                // place.
                var command = $"sudo gpasswd -d {QuoteShellArgument(userName)} {SMB_GROUP_NAME}";
                var cmd = ShellHelper.CreateBashCommand($"{command}\n", TimeSpan.FromMilliseconds(WAIT_SCRIPT_DEFAULT_MSEC), true, false);
                _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {command}'");
                cmd.Execute();
                _logger.Debug($"Successfully removed '{userName}' for group of SMB users");
            }
            catch (Exception e)
            {
                _logger.Debug(ERR_COMMAND_EXECUTION(e.Message));
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_EXECUTION(string.Empty));
            }
        }

        private void DeleteUserCommand(string userName)
        {
            _logger.Debug($"Deleting SMB user '{userName}'");
            try
            {
                // pdbedit -x deletes the SMB account only; the linux account itself is left in
                // place.
                var command = $"sudo pdbedit -x -u {QuoteShellArgument(userName)}";
                var cmd = ShellHelper.CreateBashCommand($"{command}\n", TimeSpan.FromMilliseconds(WAIT_SCRIPT_DEFAULT_MSEC), true, false);
                _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {command}'");
                cmd.Execute();
                _logger.Debug($"Successfully deleted SMB user '{userName}'");
            }
            catch (Exception e)
            {
                _logger.Debug(ERR_COMMAND_EXECUTION(e.Message));
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_EXECUTION(string.Empty));
            }
        }

        private string GetUserIdCommand(string userName)
        {
            _logger.Debug($"Getting SMB user system ID for '{userName}'");
            
            try
            {
                string id = null;
                // pdbedit -L -v prints the verbose record of one account, and the SID is taken
                // from its "User SID:" line.
                var command = $"sudo pdbedit -L -v -u {QuoteShellArgument(userName)}";
                var cmd = ShellHelper.CreateBashCommand($"{command}\n", TimeSpan.FromMilliseconds(WAIT_SCRIPT_DEFAULT_MSEC), true, false);
                _logger.Debug($"Shell command: '{cmd.GetFullCommandText()} {command}'");
                cmd.Execute();

                // Output is split into trimmed, non-empty lines whether it uses \n or \r line
                // endings.
                var lines = cmd.Output?.Split(new[] { '\n', '\r' }, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                if (lines == null)
                {
                    throw new Exception("Script response contains no data");
                }
                // The last space-separated token of the first SID line is the ID: a line "User
                // SID:   X" yields "X".
                id = lines.Where(s => s.Contains("User SID:")).FirstOrDefault()?.Split(new[] { ' ' }, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)?.LastOrDefault();
                if (String.IsNullOrEmpty(id))
                {
                    throw new Exception("Failed to get user ID from script response");
                }
                
                _logger.Debug($"Successfully aquired system ID ({id}) for SMB user '{userName}'");
                return id;
            }
            catch (Exception e)
            {
                var checkmsg = $"Failed to get system user ID : {e.Message}";
                _logger.Debug(checkmsg);
                // Every failure, including an unknown user, ends as INTERNAL_ERROR with the
                // message; UserExistsSMB relies on this to mean the account is absent.
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, checkmsg);
            }
        }

        private void CreateUserSMB(DtoFileShareUserCreateParams pars)
        {
            try
            {
                _logger.Debug($"Creation of SMB user '{pars.Login}' started");
                // Creates the account and adds group membership; success and failure each write an
                // event log entry, and the failure is rethrown into ExecuteEventAciton.
                RegisterUserSMB(pars.Login, pars.Password);
                _logger.Debug($"Creation of SMB user '{pars.Login}' finished");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserAdded, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_CREATED, pars.Login) });
                return;
            }
            catch
            {
                _logger.Debug($"Creation fo SMB user '{pars.Login}' failed");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserAdditionFailed, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_CREATION_FAILED, pars.Login) });
                throw;
            }
        }

        private void ChangeUserSMB(DtoFileShareUserChangeParams pars)
        {
            try
            {
                // An account missing from SMB is created under Login with the new password, and
                // the method returns without a change event.
                if (!UserExistsSMB(pars.Login))
                {
                    _logger.Debug($"The user '{pars.Login}' not exist in SMB. Register the user '{pars.Login}' in SMB");
                    RegisterUserSMB(pars.Login, pars.NewPassword);
                    return;
                }
                _logger.Debug($"Editing of SMB user '{pars.Login}' started");
                // An empty NewLogin means only the password is set, through DefineUserCommand on
                // the existing name.
                if (String.IsNullOrEmpty(pars.NewLogin))
                {
                    DefineUserCommand(pars.Login, pars.NewPassword);
                }
                else
                {
                    // Order matters: the SID is read first because the account is deleted next.
                    // The new name is then registered with the same SID, and only then does
                    // rename_smb_user run; group membership is kept by cleanGroup false and added
                    // again for the new name.
                    var id = GetUserIdCommand(pars.Login);
                    UnregiserUserSMB(pars.Login, false);
                    RegisterUserSMB(pars.NewLogin, pars.NewPassword, id);
                    var jparam = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareUserRenameParams>(pars));
                    ExecuteScriptRequest(RENAME_SMB_USER, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, jparam);
                }
                _logger.Debug($"Editing of SMB user '{pars.Login}' finished");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserChanged, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_CHANGED, pars.Login) });
                return;
            }
            catch
            {
                _logger.Debug($"Editing of SMB user '{pars.Login}' failed");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserChangeFailed, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_CHANGES_FAILED, pars.Login) });
                throw;
            }
        }

        private void RemoveUserSMB(DtoFileShareUserRemoveParams pars)
        {
            try
            {
                // Users without an SMB account are skipped with no event log entry.
                if (!UserExistsSMB(pars.Login))
                {
                    _logger.Debug($"Deletion of SMB user '{pars.Login}' skipped");
                    return;
                }
                _logger.Debug($"Deletion of SMB user '{pars.Login}' started");
                // The account is removed before delete_smb_user runs, so a script failure
                // afterwards still leaves the account deleted.
                UnregiserUserSMB(pars.Login, pars.CleanGroup);
                var jparam = JsonConvert.SerializeObject(_mapper.Map<VSAFileShareModels.FileShareUserRemoveParams>(pars));
                ExecuteScriptRequest(DELETE_SMB_USER, WAIT_SCRIPT_CHANGE_MSEC, MAP_COMMON, jparam);
                _logger.Debug($"Deletion of SMB user '{pars.Login}' finished");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserRemoved, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_REMOVED, pars.Login) });
                return;
            }
            catch
            {
                _logger.Debug($"Deletion of SMB user '{pars.Login}' failed");
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.FileSharesSMBUserRemovingFailed, GetSMBUserCommandMetadata(pars.Login), ELogEventSeverity.Information, new object[] { String.Format(LocalizationResources.Info.SMB_USER_REMOVING_FAILED, pars.Login) });
                throw;
            }
        }

        private bool UserExistsSMB(string login)
        {
            _logger.Debug($"Check if SMB user '{login}' exists by accuiring its ID from SMB user base");
            string id = null;
            try {
                // Any failure of the SID lookup, not only an unknown user, counts as the account
                // not existing.
                id = GetUserIdCommand(login);
            }
            catch { }
            return !String.IsNullOrEmpty(id);
        }

        private void RegisterUserSMB(string login, string pass, string userId = null)
        {
            // Group membership is added only after the account exists; if pdbedit fails, the group
            // is not touched.
            DefineUserCommand(login, pass, userId);
            AddUserToGroupCommand(login);
        }
        private void UnregiserUserSMB(string login, bool cleanGroup)
        {
            // The account is deleted first; group removal runs only when cleanGroup is set and the
            // deletion succeeded.
            DeleteUserCommand(login);
            if (cleanGroup)
            {
                RemoveUserFromGroupCommand(login);
            }
        }

        private LanroLia.Common.Command.ICommandMetadata GetSMBUserCommandMetadata(string userLogin)
        {
            // Tags mark the event log entry as concerning a user with the given login.
            var tags = new Dictionary<string, string>
                       {
                           { "entity_type_info", "user" },
                           { "entity_name", userLogin},
                           { "type_info", "user" }
                       };
            return PlatformPluginCommandMetadata.CreateMetadata(tags, true);
        }
        #endregion

        private void UpdateSharesLists(ref SharesInfo sharesInfo)
        {
            // Update delegate of _sharesCache: runs get_shares_list, splits the result by type and
            // replaces the cached object. Failures are not thrown; a new SharesInfo with Error set
            // replaces the previous lists, so readers see an error rather than stale shares.
            try
            {
                //get file share infos
                var infos = ExecuteScriptRequest(GET_FILE_SHARES, WAIT_SCRIPT_DEFAULT_MSEC, MAP_COMMON);
                (var smbInfo, var nfsInfo) = ParseShareInfos(infos);

                //get SMB shares
                var info = new SharesInfo();
                info.SMBs.AddRange(smbInfo);

                //get NFS shares
                info.NFSs.AddRange(nfsInfo);

                sharesInfo = info;
            }
            catch (Exception ex)
            {
                sharesInfo = new SharesInfo { Error = ex };
            }
        }

        private void UpdateLocalSharesList(ref LocalSharesInfo localSharesInfo)
        {
            // Update delegate of _localSharesCache; because the volume query happens inside the
            // try, its failure also turns the whole refresh into an Error result.
            try
            {
                //get file share infos
                var infos = ExecuteScriptRequest(GET_LOCAL_SHARES, WAIT_SCRIPT_DEFAULT_MSEC, MAP_COMMON);
                var localInfo = ParseLocalShareInfos(infos);
                var volumes = _storageManager.LocalStorageAppliance.GetStorageVolumesAsync(null).GetAwaiter().GetResult();

                //get local shares
                foreach (var share in localInfo)
                {
                    // Only shares the script left without a volume name are resolved, and PoolName
                    // is taken from the same volume.
                    if (string.IsNullOrEmpty(share.VolumeName))
                    {
                        var fsVolume = GetVolumeBySharePath(share.PathOnVolume, volumes);
                        if (fsVolume != null)
                        {
                            share.VolumeName = fsVolume.VolumeName;
                            share.PoolName  = fsVolume.Pool;
                        }
                    }
                }

                var info = new LocalSharesInfo();
                info.Locals.AddRange(localInfo);

                localSharesInfo = info;
            }
            catch (Exception ex)
            {
                localSharesInfo = new LocalSharesInfo { Error = ex };
            }
        }

        private List<DtoFileShareLocalInfo> GetCachedLocalSharesInfo()
        {
            // A stored error is rethrown to the caller after SetDirty on the cache; otherwise the
            // cached Locals list is returned.
            var cachedInfo = _localSharesCache.GetCachedEntity();

            if (cachedInfo.Error != null)
            {
                _localSharesCache.SetDirty();
                throw cachedInfo.Error;
            }

            return cachedInfo.Locals;
        }

        private void UpdateSharesCaches()
        {
            // Called after share creation, update and removal; the local cache is refreshed before
            // the managed one.
            _localSharesCache.Refresh(true, true);
            _sharesCache.Refresh(true, true);
        }

        private PluginPersist.Entities.DtoFileShare GetFileShareRecord(string shareUid)
        {
            try
            {
                // Looks up the record by ShareUid under the storage lock; storage errors are
                // logged and treated like a missing record, returning null.
                lock (_pluginPersistStorage)
                {
                    var record = _pluginPersistStorage.LoadObjects<PluginPersist.Entities.DtoFileShare>(f => f.ShareUid == shareUid).FirstOrDefault();
                    if (record != null)
                    {
                        _logger.Debug($"Get by id '{shareUid}' file share record '{record.Name}' [{record.Type}] with state '{record.State}'");
                        return record;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to get file share record with share ID '{shareUid}': {ex.Message}");
            }
            return null;
        }

        private void RemoveFileShareRecord(string shareUid)
        {
            try
            {
                // Deletes the first record with this ShareUid; finding none is a no-op, and
                // storage errors are only logged.
                lock (_pluginPersistStorage)
                {
                    var record = _pluginPersistStorage.LoadObjects<PluginPersist.Entities.DtoFileShare>(
                        f => f.ShareUid == shareUid).FirstOrDefault();

                    if (record == null)
                    {
                        return;
                    }

                    _pluginPersistStorage.RemoveObject<PluginPersist.Entities.DtoFileShare>(record.Uid);
                    _logger.Debug($"Removed file share record '{record.Name}' [{record.Type}] with state '{record.State}'");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to remove file share record with share ID '{shareUid}': {ex.Message}");
            }
        }

        private void SaveFileShareRecord(DtoFileShareInfo info)
        {
            try
            {
                // The mapped DTO takes the Id of any stored record with the same ShareUid before
                // SaveObject. Callers that already hold this lock, as GetUnitedSharesInfo does,
                // can call it because C# locks are reentrant on the same thread.
                lock (_pluginPersistStorage)
                {
                    var oldRec = _pluginPersistStorage.LoadObjects<PluginPersist.Entities.DtoFileShare>(
                        f => f.ShareUid == info.FileShareUid).FirstOrDefault();

                    var newRec = _mapper.Map<PluginPersist.Entities.DtoFileShare>(info);
                    if (oldRec?.Id != null)
                    {
                        newRec.Id = oldRec.Id;
                    }

                    _pluginPersistStorage.SaveObject(newRec);

                    _logger.Debug($"Saved file share record '{info.FileShareName}' [{info.FileShareType}] with state '{info.FileShareState}'");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to save file share record '{info.FileShareName}' [{info.FileShareType}]: {ex.Message}");
            }
        }

        private (List<DtoFileShareInfoSMB>, List<DtoFileShareInfoNFS>) GetUnitedSharesInfo(LanroLia.Common.Command.ICommandContext context)
        {
            // Builds the list returned to clients from the managed-share cache, or from local
            // shares when that cache holds an error, plus stored records for shares no script
            // reports. It also writes back records whose state, name or type differ and fills in
            // volume IDs and names.
            var smb = new List<DtoFileShareInfoSMB>();
            var nfs = new List<DtoFileShareInfoNFS>();

            var cachedInfo = new List<DtoFileShareInfo>();
            var sharesCache = _sharesCache.GetCachedEntity();

            // Fallback path: local shares are shown as Unmanaged. If both caches hold errors, the
            // list starts empty and only stored records are returned.
            if (sharesCache.Error != null)
            {
                _sharesCache.SetDirty();
                var localSharesCache = _localSharesCache.GetCachedEntity();

                if (localSharesCache.Error != null)
                {
                    _localSharesCache.SetDirty();
                }
                else
                {
                    //local shares to DtoFileShareInfo with DtoFileShareState.Unmanaged
                    localSharesCache.Locals.ForEach(local =>
                    {
                        DtoFileShareInfo info = null;
                        if (local.FileShareType == DtoFileShareType.NFS)
                        {
                            info = _mapper.Map<DtoFileShareInfoNFS>(local);
                        }
                        else if (local.FileShareType == DtoFileShareType.SMB)
                        {
                            info = _mapper.Map<DtoFileShareInfoSMB>(local);
                        }

                        // Local shares of any type other than NFS or SMB are dropped.
                        if (info == null)
                            return;

                        info.FileShareState = DtoFileShareState.Unmanaged;
                        cachedInfo.Add(info);
                    });
                }
            }
            else
            {
                cachedInfo.AddRange(sharesCache.SMBs);
                cachedInfo.AddRange(sharesCache.NFSs);
            }

            var persistedInfo = new List<PluginPersist.Entities.DtoFileShare>();
            // The reconciliation runs under the storage lock, so no other method of this class
            // changes records between the load and the write-back.
            lock (_pluginPersistStorage)
            {
                try
                {
                    persistedInfo = _pluginPersistStorage.LoadObjects<PluginPersist.Entities.DtoFileShare>();
                }
                catch (Exception ex)
                {
                    // A failed storage read aborts the listing with INTERNAL_ERROR, unlike the
                    // per-record helpers, which only log.
                    throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_PERSISTENCE(ex.Message));
                }

                cachedInfo.ForEach(info =>
                {
                    if (info is DtoFileShareInfoSMB smbInfo)
                    {
                        smb.Add(smbInfo);
                    }
                    else if (info is DtoFileShareInfoNFS nfsInfo)
                    {
                        nfs.Add(nfsInfo);
                    }

                    // A live share with no record gets one; with a record it is rewritten only
                    // when needed. The matched record is removed from persistedInfo, so what is
                    // left are records with no live share; only the first record per ShareUid is
                    // matched.
                    var persInfo = persistedInfo.Where(p => p.ShareUid == info.FileShareUid).FirstOrDefault();
                    if (persInfo == null)
                    {
                        SaveFileShareRecord(info);
                    }
                    else
                    { 
                        SaveFileShareRecordIfNeeded(persInfo, info);
                        persistedInfo.Remove(persInfo);
                    }
                });

                // Leftover records are returned too, with node ID and owner taken from the local
                // appliance. Example: a record in state CREATING whose share the script no longer
                // lists is shown as Missing; other states keep what the mapper gives them.
                persistedInfo.ForEach(persisted =>
                {
                    DtoFileShareInfo info = null;
                    if (persisted.Type == PluginPersist.Entities.DtoPersistFileShareType.NFS)
                    {
                        info = _mapper.Map<DtoFileShareInfoNFS>(persisted);
                    }
                    else if (persisted.Type == PluginPersist.Entities.DtoPersistFileShareType.SMB)
                    {
                        info = _mapper.Map<DtoFileShareInfoSMB>(persisted);
                    }

                    if (info == null)
                        return;

                    if (persisted.State == PluginPersist.Entities.DtoPersistFileShareState.RESERVED ||
                        persisted.State == PluginPersist.Entities.DtoPersistFileShareState.CREATING)
                    {
                        info.FileShareState = DtoFileShareState.Missing;
                    }

                    info.NodeId = _storageManager.LocalStorageAppliance.Id;
                    info.Owner = _storageManager.LocalStorageAppliance.HostName;

                    if (info is DtoFileShareInfoNFS infoNFS)
                    {
                        nfs.Add(infoNFS);
                    }
                    else if (info is DtoFileShareInfoSMB infoSMB)
                    {
                        smb.Add(infoSMB);
                    }

                    // The info, including any Missing state set above, is mapped back and compared
                    // with the record, which is saved if state, name or type differ.
                    SaveFileShareRecordIfNeeded(persisted, info);
                });
            }

            try
            {
                // Volumes are fetched once for both lists; any failure here ends with
                // INTERNAL_ERROR and ERR_INCOMPLETE_SHARE_INFO.
                var volumes = _storageManager.LocalStorageAppliance.GetStorageVolumesAsync(context).GetAwaiter().GetResult();

                smb.ForEach(share =>
                {
                    // Shares whose path matches no volume keep their current volume fields.
                    var volume = GetVolumeBySharePath(share.PathOnVolume, volumes);
                    if (volume == null)
                        return;

                    share.VolumeId = volume.Id;
                    share.VolumeName = volume.VolumeName;
                });
                nfs.ForEach(share =>
                {
                    var volume = GetVolumeBySharePath(share.PathOnVolume, volumes);
                    if (volume == null)
                        return;

                    share.VolumeId = volume.Id;
                    share.VolumeName = volume.VolumeName;
                });
            }
            catch (Exception ex)
            {
                throw new FileShareManagerException(DtoFileShareFinal.INTERNAL_ERROR, ERR_INCOMPLETE_SHARE_INFO(ex.Message));
            }

            return (smb, nfs);
        }

        private void SaveFileShareRecordIfNeeded(PluginPersist.Entities.DtoFileShare oldRec, DtoFileShareInfo newInfo)
        {
            // Only state, name and type are compared after mapping; changes in other fields alone
            // are not written.
            var newRec = _mapper.Map<PluginPersist.Entities.DtoFileShare>(newInfo);

            if (oldRec.State != newRec.State ||
                oldRec.Name != newRec.Name ||
                oldRec.Type != newRec.Type)
            {
                SaveFileShareRecord(newInfo);
            }
        }

        private void RaiseFileShareAddedEvent()
        {
            // Raised synchronously on the calling thread after the record has been saved.
            OnFileShareAdded?.Invoke();
        }

        private void RaiseFileShareRemovedEvent()
        {
            // Raised synchronously after the record has been removed, also on the forced-delete
            // failure path.
            OnFileShareRemoved?.Invoke();
        }

        private LanroLia.Storage.Management.DTO.StorageVolume GetVolumeBySharePath(string pathOnVolume, List<LanroLia.Storage.Management.DTO.StorageVolume> volumes)
        {
            // Finds the volume holding a share path, preferring the longest matching mount point,
            // with a name-based fallback for volumes without one; an empty path returns null.
            LanroLia.Storage.Management.DTO.StorageVolume res = null;
            if (!string.IsNullOrEmpty(pathOnVolume))
            {
                // find volume where terget volume mountpoint is part of the shared folder path
                foreach (var volume in volumes)
                {
                    // The mount point plus "/" must prefix the path, so /mnt/a matches /mnt/a/x
                    // but neither /mnt/ab/x nor /mnt/a itself. A root mount point "/" trims to ""
                    // and matches every absolute path.
                    if (!string.IsNullOrEmpty(volume.MountPoint) && pathOnVolume.StartsWith(volume.MountPoint.TrimEnd('/') + "/", StringComparison.Ordinal))
                    {
                        // The longest mount point wins: with /mnt/a and /mnt/a/b both mounted,
                        // /mnt/a/b/share picks /mnt/a/b.
                        if (res == null || res.MountPoint.Length < volume.MountPoint.Length)
                        {
                            res = volume;
                        }
                    }
                }
                // finally try to find the volume by certaen pattern of shared folder name
                // pattern looks like: .../<volume_name>/<path_on_volume>/<folder_name>/
                if (res == null)
                {
                    // The fallback takes the second-to-last path segment as the volume name, so
                    // /x/vol1/share gives vol1. Only volumes without a mount point are considered,
                    // the first name match wins, and fewer than two segments returns null.
                    var pathseg = pathOnVolume.Trim().Split('/', StringSplitOptions.RemoveEmptyEntries);
                    if (pathseg.Length >= 2)
                    {
                        var vname = pathseg[pathseg.Length - 2];
                        foreach (var volume in volumes)
                        {
                            if (string.IsNullOrEmpty(volume.MountPoint) && volume.VolumeName == vname)
                            {
                                res = volume;
                                break;
                            }
                        }
                    }
                }
            }
            return res;
        }
    }
    #endregion
}
