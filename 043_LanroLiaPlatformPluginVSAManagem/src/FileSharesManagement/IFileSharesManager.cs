/*
 * Declares what a node's file share manager offers: listing SMB users, defaults and shares,
 * reading, creating, updating and removing single SMB or NFS shares, and reserving shares, plus
 * two events for shares added and removed. Each call names the target node by id or inside its
 * parameter object and carries the caller's command context. INodeFileShareManagerFactory builds a
 * manager for one node id from the storage manager and a model mapper.
 */
using System;
using System.Collections.Generic;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Storage.Management;

namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement
{
    /// <summary>
    /// The file shares of one node (the local scripts, or a partner node through its REST service).
    /// </summary>
    public interface IFileSharesManager : IFileSharesEventPublisher
    {
        IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, ICommandContext context);
        DtoFileShareDefaults GetFileShareDefaults(string nodeId, ICommandContext context);
        IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId, ICommandContext context);
        /// <summary>
        /// Unlike the other listings, it takes no node id, only the command context.
        /// </summary>
        IEnumerable<DtoFileShareLocalInfo> GetLocalFileShares(ICommandContext context);
        DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, ICommandContext context);
        DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, ICommandContext context);
        DtoFileShareInfoSMB CreateFileShareSMB(DtoFileShareCreateParamsSMB pars, ICommandContext context);
        DtoFileShareInfoNFS CreateFileShareNFS(DtoFileShareCreateParamsNFS pars, ICommandContext context);
        DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandContext context);
        DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandContext context);
        void RemoveFileShare(DtoFileShareDeleteParams pars, ICommandContext context);
        DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, ICommandContext context);
        bool HasFileShareReservationsSMB(string nodeId, ICommandContext context);
        bool HasFileShareReservationsNFS(string nodeId, ICommandContext context);
        void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, ICommandContext context);
    }

    /// <summary>
    /// Tells when a node's file shares were added or removed.
    /// </summary>
    public interface IFileSharesEventPublisher
    {
        /// <summary>
        /// Both events are plain Action delegates, so subscribers learn that a share was added or
        /// removed but not which share or on which node.
        /// </summary>
        event Action OnFileShareAdded;
        event Action OnFileShareRemoved;
    }

    /// <summary>
    /// Makes the file share manager of a node.
    /// </summary>
    public interface INodeFileShareManagerFactory
    {
        IFileSharesManager CreateManager(string nodeId, IStorageManager storageManager, IModelsMapper mapper);
    }
}
