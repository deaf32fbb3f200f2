/*
 * Routes file-share requests to one manager per storage node and refreshes the local appliance's
 * data when shares change. FileSharesManager looks up or creates a node manager for the requested
 * node ID, checks the share type on create and update, and merges results from every node when
 * shares are listed without a node. It forwards add and remove events from the local node's
 * manager to its own events. FileSharesEventHandler subscribes to such a publisher and answers
 * each event by blocking on an info update of the appliance it was given.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage;
using AutoMapper;
using LanroLia.Common.Data.Model.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Command;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using Microsoft.Extensions.Logging.Abstractions;


namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement {
    /// <summary>
    /// Subscriptions are made once in the constructor and are never removed in this class, so the
    /// handler reacts for as long as the publisher keeps its delegates.
    /// </summary>
    public class FileSharesEventHandler {
        private IFileSharesEventPublisher _fileSharesEventPublisher;
        private IStorageAppliance _localAppliance = null;

        public FileSharesEventHandler(IFileSharesEventPublisher fileSharesEventPublisher, IStorageAppliance localAppliance)
        {
            _fileSharesEventPublisher = fileSharesEventPublisher;
            _localAppliance = localAppliance;

            _fileSharesEventPublisher.OnFileShareAdded += HandleFileShareAdded;
            _fileSharesEventPublisher.OnFileShareRemoved += HandleFileShareRemoved;
        }

        private void HandleFileShareAdded()
        {
            UpdateStorageData();
        }

        private void HandleFileShareRemoved()
        {
            UpdateStorageData();
        }

        /// <summary>
        /// Runs the async refresh synchronously, so the publisher's raise call returns only after
        /// the appliance update has finished.
        /// </summary>
        private void UpdateStorageData() {
            UpdateLocalStorageDataAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Added and removed events both end here with the same arguments; the handler does not
        /// tell the two cases apart.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateLocalStorageDataAsync() {
            await _localAppliance.UpdateInfoAsync(true, null);
        }
    }

    class FileSharesManager : IFileSharesManager, IFileSharesEventPublisher {
        private IStorageManager _storageManager;

        /// <summary>
        /// Per-node managers keyed by node ID. GetNodeManager adds entries on first use and this
        /// class never removes them, so each node keeps one manager for the lifetime of this
        /// instance.
        /// </summary>
        private Dictionary<string, IFileSharesManager> _managers = new Dictionary<string, IFileSharesManager>();
        private IModelsMapper _mapper;
        private INodeFileShareManagerFactory _nodeManagerFactory;
        public event Action OnFileShareAdded;
        public event Action OnFileShareRemoved;

        public FileSharesManager(IStorageManager storageManager, INodeFileShareManagerFactory nodeManagerFactory) {
            _storageManager = storageManager;
            _nodeManagerFactory = nodeManagerFactory;

            // The mapper must exist before GetNodeManager is called below, because the factory
            // receives it when it creates the local node's manager. AllowNullCollections makes
            // null source collections map to null rather than to empty ones.
            _mapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration(cfg => {
                cfg.AddProfile<FileSharesManagerMappingProfile>();
                cfg.AllowNullCollections = true;
            }));

            // Only the local node's manager is subscribed, so managers created later for other
            // nodes do not raise this class's events.
            var localNodeFileShareManager = GetNodeManager(_localNodeId);
            localNodeFileShareManager.OnFileShareAdded += RaiseFileShareAddedEvent;
            localNodeFileShareManager.OnFileShareRemoved += RaiseFileShareRemovedEvent;
        }

        protected static string ERR_WRONG_SHARETYPE(DtoFileShareType expected)
        {
            return $"Wrong share type. Expected '{expected}'";
        }

        protected static string ERR_UNKNOWN_NODE(string nodeId)
        {
            return "Wrong node '" + nodeId + "'";
        }

        public IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, ICommandContext context)
        {
            return GetNodeManager(nodeId).GetAvailableUsersSMB(nodeId, context);
        }

        public DtoFileShareDefaults GetFileShareDefaults(string nodeId, ICommandContext context)
        {
            return GetNodeManager(nodeId).GetFileShareDefaults(nodeId, context);
        }

        public IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId, ICommandContext context)
        {
            // A null or empty node ID means all nodes. A non-empty ID goes straight to that node's
            // manager, and GetNodeManager throws if the node is unknown.
            if (!string.IsNullOrEmpty(nodeId)) 
                return GetNodeManager(nodeId).GetFileShares(nodeId, context);

            // Pairs each appliance ID with its node manager and has the mixer ask each manager for
            // its own ID. Each result is mapped to DtoFileShareInfo before the results are
            // combined into one sequence.
            return new PartnerNodeDataMixer<DtoFileShareInfo, (IFileSharesManager, string)>
                (node => _mapper.Map<IEnumerable<DtoFileShareInfo>>(node.Item1.GetFileShares(node.Item2, context))).MixData(
                    _storageManager.StorageAppliances.Keys.Select(id => (nodeManager: GetNodeManager(id), id)));
        }

        public IEnumerable<DtoFileShareLocalInfo> GetLocalFileShares(ICommandContext context)
        {
            // Takes no node parameter and always targets the appliance that the storage manager
            // reports as local.
            return GetNodeManager(_storageManager.LocalStorageAppliance.Id).GetLocalFileShares(context);
        }

        public DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, ICommandContext context)
        {
            return GetNodeManager(nodeId).GetFileShareSMB(nodeId, shareId, context);
        }

        public DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, ICommandContext context)
        {
            return GetNodeManager(nodeId).GetFileShareNFS(nodeId, shareId, context);
        }

        public DtoFileShareInfoSMB CreateFileShareSMB(DtoFileShareCreateParamsSMB pars, ICommandContext context)
        {
            // Rejects parameters whose FileShareType is not SMB before any node manager is
            // contacted. For example, passing NFS here throws WRONG_SHARE_TYPE with the message
            // "Wrong share type. Expected 'SMB'".
            CheckShareType(DtoFileShareType.SMB, pars.FileShareType);
            return GetNodeManager(pars.NodeId).CreateFileShareSMB(pars, context);
        }

        public DtoFileShareInfoNFS CreateFileShareNFS(DtoFileShareCreateParamsNFS pars, ICommandContext context)
        {
            CheckShareType(DtoFileShareType.NFS, pars.FileShareType);
            return GetNodeManager(pars.NodeId).CreateFileShareNFS(pars, context);
        }

        public DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandContext context)
        {
            CheckShareType(DtoFileShareType.SMB, pars.FileShareType);
            return GetNodeManager(pars.NodeId).UpdateFileShareSMB(pars, context);
        }

        public DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandContext context)
        {
            CheckShareType(DtoFileShareType.NFS, pars.FileShareType);
            return GetNodeManager(pars.NodeId).UpdateFileShareNFS(pars, context);
        }

        public void RemoveFileShare(DtoFileShareDeleteParams pars, ICommandContext context)
        {
            // Removal and reservation calls have no share-type check and go straight to the node
            // named in the parameters.
            GetNodeManager(pars.NodeId).RemoveFileShare(pars, context);
        }

        public DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, ICommandContext context)
        {
            return GetNodeManager(pars.NodeId).ReservateFileShare(pars, context);
        }

        public bool HasFileShareReservationsSMB(string nodeId, ICommandContext context)
        {
            return GetNodeManager(nodeId).HasFileShareReservationsSMB(nodeId, context);
        }
        public bool HasFileShareReservationsNFS(string nodeId, ICommandContext context)
        {
            return GetNodeManager(nodeId).HasFileShareReservationsNFS(nodeId, context);
        }

        public void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, ICommandContext context)
        {
            GetNodeManager(pars.NodeId).RemoveFileShareReservation(pars, context);
        }


        /// <summary>
        /// Returns the cached manager for a node or creates one through the factory. For example,
        /// the first call for an ID present in StorageAppliances creates and stores a manager, and
        /// later calls return that same instance. An ID missing from StorageAppliances throws
        /// OBJECT_NOT_FOUND and caches nothing. A null ID throws ArgumentNullException from the
        /// dictionary before either check runs.
        /// </summary>
        private IFileSharesManager GetNodeManager(string nodeId)
        {
            if (_managers.ContainsKey(nodeId))
                return _managers[nodeId];

            // Check if requested node exists in cluster
            if (!_storageManager.StorageAppliances.ContainsKey(nodeId))
                throw new FileShareManagerException(DtoFileShareFinal.OBJECT_NOT_FOUND, ERR_UNKNOWN_NODE(nodeId));

            var fileShareNodeManager = _nodeManagerFactory.CreateManager(nodeId, _storageManager, _mapper);
            _managers.Add(nodeId, fileShareNodeManager);

            return fileShareNodeManager;
        }

        /// <summary>
        /// Read on each use, so it follows whatever LocalStorageAppliance currently returns.
        /// </summary>
        private string _localNodeId => _storageManager.LocalStorageAppliance.Id;

        private void CheckShareType(DtoFileShareType expected, DtoFileShareType got)
        {
            if (expected == got)
                return;
            // The exception carries the expected type only, not the type that was received.
            throw new FileShareManagerException(DtoFileShareFinal.WRONG_SHARE_TYPE, ERR_WRONG_SHARETYPE(expected));
        }

        private void RaiseFileShareAddedEvent()
        {
            // The null-conditional invoke makes raising with no subscribers a no-op.
            OnFileShareAdded?.Invoke();
        }

        private void RaiseFileShareRemovedEvent()
        {
            OnFileShareRemoved?.Invoke();
        }

    }
}
