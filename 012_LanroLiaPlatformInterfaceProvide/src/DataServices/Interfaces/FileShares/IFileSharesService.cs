/*
 * Declares management of SMB and NFS file shares on a node: reading users, defaults and shares,
 * creating, updating and removing shares, and placing, checking and removing reservations. Queries
 * take a node id and return data directly. Changes take a parameter object and return an
 * asynchronous operation result.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.FileShares
{
    public interface IFileSharesService
    {
        IEnumerable<UserInfoSMB> GetAvailableUsersSMB(string nodeId);
        FileShareDefaults GetFileSharesDefaults(string nodeId);
        IEnumerable<FileShareInfo> GetFileShares(string nodeId);
        FileShareInfoSMB GetFileShareSMB(string nodeId, string shareId);
        FileShareInfoNFS GetFileShareNFS(string nodeId, string shareId);

        AsyncOperationResult CreateFileShareSMB(FileShareCreateParamsSMB pars);
        AsyncOperationResult CreateFileShareNFS(FileShareCreateParamsNFS pars);
        AsyncOperationResult UpdateFileShareSMB(FileShareUpdateParamsSMB pars);
        AsyncOperationResult UpdateFileShareNFS(FileShareUpdateParamsNFS pars);
        AsyncOperationResult RemoveFileShare(FileShareDeleteParams pars);
        AsyncOperationResult ReservateFileShare(FileShareReservationParams pars);
        /// <summary>
        /// Each of these checks returns a plain bool for one protocol on one node.
        /// </summary>
        bool HasFileShareReservationsSMB(string nodeId);
        bool HasFileShareReservationsNFS(string nodeId);

        AsyncOperationResult RemoveFileShareReservation(FileShareReservationDeleteParams pars);
    }
}
