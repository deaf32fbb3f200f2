/*
 * Forwards file-share operations for a single remote storage node, identified by _remoteId, to
 * that node's file-shares client. Each public operation first validates the node id, and for
 * create and update also the share type, through CheckCommonParams. It then passes a lambda to
 * PerformRemoteRequest or PerformRemoteAction, which build a fresh client on every call from the
 * appliance's IP in the storage manager and the caller's user context. Any failure is translated
 * into a FileShareManagerException using the status-code map the operation chose. _mapper converts
 * DTOs to REST models on the way out and REST models back to DTOs on the way in.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement
{
    using LanroLia.Common.Command;
    using LanroLia.Common.Data.Model.Mapper;
    using LanroLia.Common.Storage;
    using LanroLia.Common.Log;
    using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
    using LanroLia.Storage.Management;
    using LanroLia.Storage.Management.Helpers.CommandContext;
    using MiveRel.Service.Client.Common;
    using System;
    using System.Net;
    using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
    using res_models = RENVITEC.InterfaceProvider.Rest.Api.Models;
    using RemoteNodeClient;
    using System.Collections.Generic;

    /// <summary>
    /// FSMan object wrapper for remote node
    /// </summary>
    internal class FileShareRemoteManager : IFileSharesManager, IFileSharesEventPublisher
    {
        /// <summary>
        /// Initialised with an empty handler, so invoking the event needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action OnFileShareAdded = () => { };

        public event Action OnFileShareRemoved = () => { };

        protected const string ERR_NOT_IMPLEMENTED = "Not implemented operation for remote node";

        protected const string STATE_CREATION_PENDING = "Share creation process has started and is pending";
        protected const string STATE_DELETION_PENDING = "Share deletion process has started and is pending";

        protected IModelsMapper _mapper;
        protected IStorageManager _storageManager;

        /// <summary>
        /// Status-code translation for reads, updates and reservation removal. Codes missing from a
        /// map become ERR_HV in ProcessNodeClientException, so a 409 under this map yields ERR_HV
        /// while a 404 yields ERR_SHARE_NOTFOUND.
        /// </summary>
        static readonly Dictionary<HttpStatusCode, DtoFileShareFinal> MAP_COMMON = new Dictionary<HttpStatusCode, DtoFileShareFinal>()
        {
            {HttpStatusCode.Unauthorized, DtoFileShareFinal.ERR_UNAUTHORISED },
            {HttpStatusCode.BadRequest, DtoFileShareFinal.ERR_BAD_REQUEST },
            {HttpStatusCode.InternalServerError, DtoFileShareFinal.ERR_HV },
            {HttpStatusCode.MisdirectedRequest, DtoFileShareFinal.ERR_WRONG_NODE },
            {HttpStatusCode.NotFound, DtoFileShareFinal.ERR_SHARE_NOTFOUND },
            {HttpStatusCode.MethodNotAllowed, DtoFileShareFinal.ERR_OP_NOTALLOW },
        };

        /// <summary>
        /// Used only by the create operations, where the same codes mean different things: 409
        /// becomes ERR_NOT_ENOUGH_MEMORY and 405 becomes ERR_UNKNOWN_SMB_TYPE. A 202 that reaches
        /// the translator as a ClientResponseException becomes PENDING rather than a failure. A 404
        /// is not listed here, so it falls back to ERR_HV.
        /// </summary>
        static readonly Dictionary<HttpStatusCode, DtoFileShareFinal> MAP_CREATE_SHARE = new Dictionary<HttpStatusCode, DtoFileShareFinal>()
        {
            {HttpStatusCode.Unauthorized, DtoFileShareFinal.ERR_UNAUTHORISED },
            {HttpStatusCode.BadRequest, DtoFileShareFinal.ERR_BAD_REQUEST },
            {HttpStatusCode.InternalServerError, DtoFileShareFinal.ERR_HV },
            {HttpStatusCode.MisdirectedRequest, DtoFileShareFinal.ERR_WRONG_NODE },
            {HttpStatusCode.Conflict, DtoFileShareFinal.ERR_NOT_ENOUGH_MEMORY },
            {HttpStatusCode.MethodNotAllowed, DtoFileShareFinal.ERR_UNKNOWN_SMB_TYPE },
            {HttpStatusCode.Accepted, DtoFileShareFinal.PENDING },
        };

        /// <summary>
        /// Used by RemoveFileShare. Here 409 means the share still has a reservation, and 202 maps
        /// to PENDING, which pairs with the exception RemoveFileShare throws for an accepted
        /// deletion.
        /// </summary>
        static readonly Dictionary<HttpStatusCode, DtoFileShareFinal> MAP_REMOVE_SHARE = new Dictionary<HttpStatusCode, DtoFileShareFinal>()
        {
            {HttpStatusCode.Unauthorized, DtoFileShareFinal.ERR_UNAUTHORISED },
            {HttpStatusCode.BadRequest, DtoFileShareFinal.ERR_BAD_REQUEST },
            {HttpStatusCode.InternalServerError, DtoFileShareFinal.ERR_HV },
            {HttpStatusCode.MisdirectedRequest, DtoFileShareFinal.ERR_WRONG_NODE },
            {HttpStatusCode.NotFound, DtoFileShareFinal.ERR_SHARE_NOTFOUND },
            {HttpStatusCode.Conflict, DtoFileShareFinal.ERR_SHARE_HAS_RESERVATION },
            {HttpStatusCode.MethodNotAllowed, DtoFileShareFinal.ERR_UNKNOWN_SMB_TYPE },
            {HttpStatusCode.Accepted, DtoFileShareFinal.PENDING },
        };

        /// <summary>
        /// Used by ReservateFileShare, where 409 means the reservation conflicts. A 404 is absent
        /// from this map, so it reports ERR_HV rather than share-not-found.
        /// </summary>
        static readonly Dictionary<HttpStatusCode, DtoFileShareFinal> MAP_RESERVATE = new Dictionary<HttpStatusCode, DtoFileShareFinal>()
        {
            {HttpStatusCode.Unauthorized, DtoFileShareFinal.ERR_UNAUTHORISED },
            {HttpStatusCode.BadRequest, DtoFileShareFinal.ERR_BAD_REQUEST },
            {HttpStatusCode.InternalServerError, DtoFileShareFinal.ERR_HV },
            {HttpStatusCode.MisdirectedRequest, DtoFileShareFinal.ERR_WRONG_NODE },
            {HttpStatusCode.MethodNotAllowed, DtoFileShareFinal.ERR_OP_NOTALLOW },
            {HttpStatusCode.Conflict, DtoFileShareFinal.ERR_RESERVATION_CONFLICT },
        };

        private NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        /// <summary>
        /// The only node id this instance accepts. It is the key looked up in StorageAppliances on
        /// every call and the id placed into every error message.
        /// </summary>
        protected string _remoteId;
        IPartnerNodeClientFactory _clientFactory;

        /// <summary>
        /// Message builders for the exceptions below; each embeds the node id passed in, which
        /// callers always supply as _remoteId.
        /// </summary>
        protected static string ERR_UNKNOWN_NODE(string nodeId) => $"Wrong node '{nodeId}'";
        protected static string ERR_NO_DATA_FROM_NODE(string nodeId) => $"No valid information received from node '{nodeId}'";
        protected static string ERR_UNAUTHORISED_NODE(string nodeId) => $"Failed to authorise on node '{nodeId}'";
        protected static string ERR_TIMEOUT_NODE(string nodeId) => $"Failed to perform operation on node '{nodeId}' because of timeout";
        protected static string ERR_NODE(string nodeId, string msg) => $"Failed to perform operation on node '{nodeId}'. Error: {msg}";

        protected static string ERR_WRONG_SHARETYPE(DtoFileShareType? expected) => $"Wrong share type. Expected '{expected}'";

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="remoteId"></param>
        /// <param name="mapper"></param>
        /// <param name="storageManager"></param>
        /// <param name="clientFactory"></param>
        public FileShareRemoteManager(string remoteId, IModelsMapper mapper, IStorageManager storageManager, IPartnerNodeClientFactory clientFactory)
        {
            // Dependencies are stored without null checks. The storage manager is consulted again
            // on each call, so the node's IP is resolved per request, not captured here.
            _remoteId = remoteId;
            _storageManager = storageManager;
            _mapper = mapper;
            _clientFactory = clientFactory;
        }

        #region IFileSharesManager impl.

        /// <summary>
        /// Get list of SMB users
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, ICommandContext context)
        {
            // Validation runs before any client is built, so a foreign node id fails with
            // ERR_WRONG_NODE without contacting anything.
            CheckCommonParams(nodeId);

            // The mapped result is returned as-is; if the mapper yields null, PerformRemoteRequest
            // turns that into ERR_HV with a no-data message.
            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<IEnumerable<DtoUserInfoSMB>>(client.GetAvailableUsersSMB(nodeId)));
        }

        /// <summary>
        /// Get defaults
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareDefaults GetFileShareDefaults(string nodeId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<DtoFileShareDefaults>(client.GetFileSharesDefaults(nodeId)));
        }

        /// <summary>
        /// Get list of shares
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<IEnumerable<DtoFileShareInfo>>(client.GetFileShares(nodeId)));
        }

        /// <summary>
        /// Get list of shares
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public IEnumerable<DtoFileShareLocalInfo> GetLocalFileShares(ICommandContext context)
        {
            throw new FileShareManagerException(DtoFileShareFinal.ERR_HV, ERR_NOT_IMPLEMENTED);
        }

        /// <summary>
        /// Get info about SMB share
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="shareId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            return PerformRemoteRequest(context, MAP_COMMON, (client)
                => _mapper.Map<DtoFileShareInfoSMB>(client.GetFileShareSMB(nodeId, shareId)));
        }

        /// <summary>
        /// Get info about NFS share
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="shareId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<DtoFileShareInfoNFS>(client.GetFileShareNFS(nodeId, shareId)));
        }

        /// <summary>
        /// Create SMB share
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoSMB CreateFileShareSMB(DtoFileShareCreateParamsSMB pars, ICommandContext context)
        {
            // The request must name SMB as its share type. Any other value, including null, fails
            // with ERR_BAD_REQUEST before the node is called.
            CheckCommonParams(pars.NodeId, pars.FileShareType, DtoFileShareType.SMB);

            // pars is mapped to the REST create model, sent to the node, and the node's reply is
            // mapped back to the DTO. Errors are read through MAP_CREATE_SHARE.
            return PerformRemoteRequest(context, MAP_CREATE_SHARE, (client) =>
            _mapper.Map<DtoFileShareInfoSMB>(client.CreateFileShareSMB(_mapper.Map<FileShareCreateParamsSMB>(pars))));
        }

        /// <summary>
        /// Create NFS share
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoNFS CreateFileShareNFS(DtoFileShareCreateParamsNFS pars, ICommandContext context)
        {
            // Same flow as the SMB create, but the share type must be NFS.
            CheckCommonParams(pars.NodeId, pars.FileShareType, DtoFileShareType.NFS);

            return PerformRemoteRequest(context, MAP_CREATE_SHARE, (client) =>
            _mapper.Map<DtoFileShareInfoNFS>(client.CreateFileShareNFS(_mapper.Map<FileShareCreateParamsNFS>(pars))));
        }

        /// <summary>
        /// Update SMB sahre
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandContext context)
        {
            CheckCommonParams(pars.NodeId, pars.FileShareType, DtoFileShareType.SMB);

            // Updates use MAP_COMMON, so a 409 from the node ends up as ERR_HV and a 404 as
            // ERR_SHARE_NOTFOUND.
            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<DtoFileShareInfoSMB>(client.UpdateFileShareSMB(_mapper.Map<FileShareUpdateParamsSMB>(pars))));
        }

        /// <summary>
        /// Update NFS share
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandContext context)
        {
            CheckCommonParams(pars.NodeId, pars.FileShareType, DtoFileShareType.NFS);

            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            _mapper.Map<DtoFileShareInfoNFS>(client.UpdateFileShareNFS(_mapper.Map<FileShareUpdateParamsNFS>(pars))));
        }

        /// <summary>
        /// Remove share
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        public void RemoveFileShare(DtoFileShareDeleteParams pars, ICommandContext context)
        {
            // Only the node id is checked here; removal carries no share type to validate.
            CheckCommonParams(pars.NodeId);

            // PerformRemoteAction is used because there is no value to return; the outcome is
            // conveyed only by returning normally or throwing.
            PerformRemoteAction(context, MAP_REMOVE_SHARE, (client) =>
            {
                var res = client.RemoveFileShare(_mapper.Map<FileShareDeleteParams>(pars));

                // 204 is the only status treated as success.
                if (res.StatusCode == (int)HttpStatusCode.NoContent)
                {
                    return;
                }
                else if (res.StatusCode == (int)HttpStatusCode.Accepted)
                {
                    // An accepted but unfinished deletion is thrown rather than returned. The
                    // catch in PerformRemoteAction passes it through MAP_REMOVE_SHARE, so the
                    // caller receives a FileShareManagerException with PENDING.
                    throw new ClientResponseException((HttpStatusCode)res.StatusCode, STATE_DELETION_PENDING, string.Empty);
                }
                else
                {
                    // Every other status is rethrown for translation. For example, a 409 becomes
                    // ERR_SHARE_HAS_RESERVATION, and a status not in the map becomes ERR_HV. A
                    // null message is replaced with an empty string.
                    throw new ClientResponseException((HttpStatusCode)res.StatusCode, res.Message ?? string.Empty, string.Empty);
                }
            });
        }

        /// <summary>
        /// Create new reservation
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, ICommandContext context)
        {
            CheckCommonParams(pars.NodeId);

            // Reservation errors are read through MAP_RESERVATE, where a 409 means a reservation
            // conflict.
            return PerformRemoteRequest(context, MAP_RESERVATE, (client) =>
            _mapper.Map<DtoFileShareReservationInfo>(client.ReservateFileShare(_mapper.Map<FileShareReservationParams>(pars))));
        }

        /// <summary>
        /// SMB reservation indictor
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool HasFileShareReservationsSMB(string nodeId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            // True only when the node returns 200; any other returned status gives false rather
            // than an error. Because bool is a value type, the null check in PerformRemoteRequest
            // never fires here.
            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            client.HasFileShareReservationsSMB(nodeId) == HttpStatusCode.OK);
        }

        /// <summary>
        /// NFS reservation indictor
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool HasFileShareReservationsNFS(string nodeId, ICommandContext context)
        {
            CheckCommonParams(nodeId);

            // Same as the SMB check: 200 means true, any other returned status means false.
            return PerformRemoteRequest(context, MAP_COMMON, (client) =>
            client.HasFileShareReservationsNFS(nodeId) == HttpStatusCode.OK);
        }

        /// <summary>
        /// Remove reservation
        /// </summary>
        /// <param name="pars"></param>
        /// <param name="context"></param>
        public void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, ICommandContext context)
        {
            CheckCommonParams(pars.NodeId);

            PerformRemoteAction(context, MAP_COMMON, (client) =>
            {
                // The reservation delete parameters are mapped to the REST model before being
                // sent.
                var res = client.RemoveFileShareReservation(_mapper.Map<FileShareReservationDeleteParams>(pars));

                // As with share removal, only 204 counts as success, but there is no pending
                // state. A 202 here goes through MAP_COMMON and becomes ERR_HV.
                if (res.StatusCode == (int)HttpStatusCode.NoContent)
                {
                    return;
                }

                // Under MAP_COMMON a 404 becomes ERR_SHARE_NOTFOUND and a 409 becomes ERR_HV.
                throw new ClientResponseException((HttpStatusCode)res.StatusCode, res.Message ?? string.Empty, string.Empty);
            });
        }
        #endregion

        /// <summary>
        /// Create remote node client using ip address from storage manager
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private IPartnerNodeFileSharesClient CreateNodeClient(ICommandContext context)
        {
            // Returns null instead of throwing, so both callers can report one uniform
            // ERR_WRONG_NODE for any failure to obtain a client.
            try
            {
                // The appliance is looked up by _remoteId. A missing key or any other error on
                // this path lands in the catch below.
                var node = _storageManager.StorageAppliances[_remoteId];

                // The caller's user context is handed to the factory so the remote client runs on
                // that user's behalf.
                var clientContext = context.GetUserContext();

                var client = _clientFactory.Create(node.Ip, clientContext);

                return client.FileSharesClient;
            }
            catch (Exception ex)
            {
                // The original exception is logged here because callers only see the generic
                // wrong-node error.
                _logger.Error(ex, "Get node file share client error.");

                return null;
            }
        }

        /// <summary>
        /// Builds, but does not throw, the translated exception; the callers throw the result. A
        /// ClientResponseException is looked up by status code in the given map, falling back to
        /// ERR_HV. Authentication failures become ERR_UNAUTHORISED, timeouts become ERR_HV with a
        /// timeout message, and anything else, including mapper failures inside the lambda, becomes
        /// ERR_HV carrying the exception's message.
        /// </summary>
        private Exception ProcessNodeClientException(Exception ex, Dictionary<HttpStatusCode, DtoFileShareFinal> errorMap)
        {
            switch (ex)
            {
                case ClientResponseException clientEx:
                    // The map decides meaning per operation. For example, a 404 under
                    // MAP_REMOVE_SHARE is ERR_SHARE_NOTFOUND, while under MAP_RESERVATE it falls
                    // to the else branch as ERR_HV.
                    if (errorMap.ContainsKey(clientEx.StatusCode))
                    {
                        return new FileShareManagerException(errorMap[clientEx.StatusCode], ERR_NODE(_remoteId, clientEx.Content));
                    }
                    else
                    {
                        return new FileShareManagerException(DtoFileShareFinal.ERR_HV, ERR_NODE(_remoteId, clientEx.Content));
                    }

                case System.Security.Authentication.AuthenticationException authEx:
                    return new FileShareManagerException(DtoFileShareFinal.ERR_UNAUTHORISED, ERR_UNAUTHORISED_NODE(_remoteId));

                case TimeoutException timEx:
                    return new FileShareManagerException(DtoFileShareFinal.ERR_HV, ERR_TIMEOUT_NODE(_remoteId));

                default:
                    return new FileShareManagerException(DtoFileShareFinal.ERR_HV, ERR_NODE(_remoteId, ex.Message));
            }
        }

        private void PerformRemoteAction(ICommandContext context, Dictionary<HttpStatusCode, DtoFileShareFinal> errorMap, Action<IPartnerNodeFileSharesClient> act)
        {
            // The client is created outside the try, so a missing client's ERR_WRONG_NODE is not
            // re-translated by ProcessNodeClientException.
            var client = CreateNodeClient(context) ?? throw new FileShareManagerException(DtoFileShareFinal.ERR_WRONG_NODE, ERR_UNKNOWN_NODE(_remoteId));

            try
            {
                // Every exception from the action, including those thrown on purpose for non-204
                // statuses, is translated through errorMap.
                act(client);
            }
            catch (Exception ex)
            {
                throw ProcessNodeClientException(ex, errorMap);
            }
        }

        private T PerformRemoteRequest<T>(ICommandContext context, Dictionary<HttpStatusCode, DtoFileShareFinal> errorMap, Func<IPartnerNodeFileSharesClient, T> func)
        {
            // Same client acquisition as PerformRemoteAction: a null client is reported as
            // ERR_WRONG_NODE before the request runs.
            var client = CreateNodeClient(context) ?? throw new FileShareManagerException(DtoFileShareFinal.ERR_WRONG_NODE, ERR_UNKNOWN_NODE(_remoteId));

            T res;
            try
            {
                res = func(client);
            }
            catch (Exception ex)
            {
                throw ProcessNodeClientException(ex, errorMap);
            }

            // A null result from a reference-typed request is treated as no valid data from the
            // node and reported as ERR_HV.
            if (res == null)
            {
                throw new FileShareManagerException(DtoFileShareFinal.ERR_HV, ERR_NO_DATA_FROM_NODE(_remoteId));
            }

            return res;
        }

        /// <summary>
        /// The node id must equal _remoteId by exact string comparison; the error message names
        /// _remoteId, not the id that was passed in. The share-type check applies only when
        /// needShareType is given, and then a null inShareType counts as a mismatch. For example,
        /// inShareType null with needShareType SMB throws ERR_BAD_REQUEST.
        /// </summary>
        private void CheckCommonParams(string inNodeId, DtoFileShareType? inShareType = null, DtoFileShareType? needShareType = null)
        {
            if (inNodeId != this._remoteId)
            {
                throw new FileShareManagerException(DtoFileShareFinal.ERR_WRONG_NODE, ERR_UNKNOWN_NODE(_remoteId));
            }

            if (needShareType != null)
            {
                if (inShareType != needShareType)
                {
                    throw new FileShareManagerException(DtoFileShareFinal.ERR_BAD_REQUEST, ERR_WRONG_SHARETYPE(needShareType));
                }
            }
        }
    }
}
