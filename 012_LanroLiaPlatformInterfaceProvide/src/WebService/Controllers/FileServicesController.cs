/*
 * Exposes REST endpoints to read, create, reserve, update and delete SMB and NFS file shares on a
 * node, handing each request to the injected IFileSharesService. Each action first checks its
 * query, route or body values, such as the node id, share ids, a fixed ObjectType string and the
 * protocol enum. Any mismatch returns 400 with one shared message before the service is touched.
 * Requests that pass run inside ExecuteAndHandle, which maps service exceptions to status codes.
 * Reads answer 200 with the service result, reservation checks answer 200 or 204 with no body, and
 * changing calls return 201 Created through TaskResult.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.FileShares;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// The version segment of the route is bound through the apiVersion constraint, so the 1.0
    /// declared here is part of every path below, as in api/v1.0/fileservices/defaults?nodeId=....
    /// </summary>
    [ApiVersion("1.0")]
    [ApiController]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/fileservices")]
    public class FileServicesController : Controller
    {
        #region Constsnts

        /// <summary>
        /// One text serves every validation failure in the controller, so a 400 response does not
        /// say which field was wrong.
        /// </summary>
        private const string WRONG_INCOME_PARAMS = "Received wrong request parameters";

        #endregion

        #region Private fields

        /// <summary>
        /// Assigned once in the constructor; every action reaches the service only through this
        /// field and only inside an ExecuteAndHandle delegate.
        /// </summary>
        private IFileSharesService _sharesService;

        #endregion

        #region Constructor

        /// <summary>
        /// The controller is built per request by ASP.NET Core, which supplies the service from the
        /// dependency injection container.
        /// </summary>
        public FileServicesController(IFileSharesService sharesService)
        {
            _sharesService = sharesService;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Получить доступных пользователей SMB
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        [ProducesResponseType(typeof(IEnumerable<UserInfoSMB>), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("protocols/smb/availableUsers")]
        public IActionResult GetAvailableUsersSMB([FromQuery][Required] string nodeId)
        {
            // A null or empty nodeId stops here with 400 and the shared message, so the service
            // never sees it.
            if (string.IsNullOrEmpty(nodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            // The service call is wrapped in a lambda so that an exception thrown while it runs is
            // turned into a status code by ExecuteAndHandle, not left to escape the action.
            return ExecuteAndHandle(() =>
            {
                return Ok(_sharesService.GetAvailableUsersSMB(nodeId));
            });
        }

        /// <summary>
        /// Получить настройки по умолчанию
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        [ProducesResponseType(typeof(FileShareDefaults), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("defaults")]
        public IActionResult Defaults([FromQuery][Required] string nodeId)
        {
            // Same guard as the SMB users lookup: the defaults are looked up per node, so the node
            // id must be present.
            if (string.IsNullOrEmpty(nodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                // The defaults object from the service is returned unchanged as the 200 body.
                return Ok(_sharesService.GetFileSharesDefaults(nodeId));
            });
        }

        /// <summary>
        /// Получить общий ресурс SMB
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        /// <param name="shareId">Идентификатор общего ресурса</param>
        [ProducesResponseType(typeof(FileShareInfoSMB), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("protocols/smb/shares/{shareId}")]
        public IActionResult GetSMB([FromQuery][Required] string nodeId, string shareId)
        {
            // shareId comes from the route segment and nodeId from the query string; both must be
            // non-empty, or the request gets 400.
            if (string.IsNullOrEmpty(nodeId) || string.IsNullOrEmpty(shareId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return Ok(_sharesService.GetFileShareSMB(nodeId, shareId));
            });
        }

        /// <summary>
        /// Получить общий ресурс NFS
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        /// <param name="shareId">Идентификатор общего ресурса</param>
        [ProducesResponseType(typeof(FileShareInfoNFS), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("protocols/nfs/shares/{shareId}")]
        public IActionResult GetNFS([FromQuery][Required] string nodeId, string shareId)
        {
            // Mirrors GetSMB, with the NFS route and service method; the same pair of ids is
            // required.
            if (string.IsNullOrEmpty(nodeId) || string.IsNullOrEmpty(shareId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return Ok(_sharesService.GetFileShareNFS(nodeId, shareId));
            });
        }

        /// <summary>
        /// Получить общие ресурсы
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        [ProducesResponseType(typeof(IEnumerable<FileShareInfo>), 200)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("shares")]
        public IActionResult GetShares([FromQuery] string nodeId)
        {
            // Unlike the other reads, nodeId here is neither marked required nor checked, so it
            // reaches GetFileShares exactly as bound, possibly null.
            return ExecuteAndHandle(() =>
            {
                return Ok(_sharesService.GetFileShares(nodeId));
            });
        }

        /// <summary>
        /// Создать общий ресурс SMB
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPost]
        [Authorize]
        [Route("protocols/smb/shares")]
        public IActionResult CreateSMB([FromBody] FileShareCreateParamsSMB pars)
        {
            // Each ?. yields null when pars is null, and null never equals the expected string, so
            // a missing body also ends in 400. Passing requires all three: ObjectType exactly
            // "create_file_share_smb.1.0" (case-sensitive), FileShareType SMB and a non-empty
            // NodeId.
            if (pars?.ObjectType != "create_file_share_smb.1.0" ||
                pars?.FileShareType != FileShareType.SMB ||
                string.IsNullOrEmpty(pars?.NodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                // The service returns an AsyncOperationResult describing a started task;
                // TaskResult turns it into a 201 response that points at that task.
                return TaskResult(_sharesService.CreateFileShareSMB(pars));
            });
        }

        /// <summary>
        /// Создать общий ресурс NFS
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPost]
        [Authorize]
        [Route("protocols/nfs/shares")]
        public IActionResult CreateNFS([FromBody] FileShareCreateParamsNFS pars)
        {
            // Same shape as the SMB create check, but the ObjectType must read
            // "create_file_share_nfs.1.0" and the protocol must be NFS, so an SMB body posted here
            // is rejected.
            if (pars?.ObjectType != "create_file_share_nfs.1.0" ||
                pars?.FileShareType != FileShareType.NFS ||
                string.IsNullOrEmpty(pars?.NodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.CreateFileShareNFS(pars));
            });
        }

        /// <summary>
        /// Зарезервировать обновление SMB ресурса
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPost]
        [Authorize]
        [Route("protocols/smb/shares/reserveForUpdate")]
        public IActionResult ReserveSMBUpdate([FromBody] FileShareReservationParams pars)
        {
            // Five conditions must all hold: the reserve ObjectType, reservation type
            // FileShareUpdate, protocol SMB, a non-empty NodeId and a ReservationCode that is not
            // null. ReservationCode is tested for null only here, whereas the delete and update
            // actions also reject an empty code.
            if (pars?.ObjectType != "reserve_file_share.1.0" ||
                pars?.ReservationType != FileShareReservationType.FileShareUpdate ||
                pars?.FileShareType != FileShareType.SMB ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                pars?.ReservationCode == null)
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                // SMB and NFS reservations share one service method; the protocol travels in
                // pars.FileShareType, which the guard above has fixed to SMB for this route.
                return TaskResult(_sharesService.ReservateFileShare(pars));
            });
        }

        /// <summary>
        /// Зарезервировать обновление NFS ресурса
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPost]
        [Authorize]
        [Route("protocols/nfs/shares/reserveForUpdate")]
        public IActionResult ReserveNFSUpdate([FromBody] FileShareReservationParams pars)
        {
            // Identical to the SMB reservation check except that FileShareType must be NFS; both
            // routes accept the same parameter type.
            if (pars?.ObjectType != "reserve_file_share.1.0" ||
                pars?.ReservationType != FileShareReservationType.FileShareUpdate ||
                pars?.FileShareType != FileShareType.NFS ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                pars?.ReservationCode == null)
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.ReservateFileShare(pars));
            });
        }

        /// <summary>
        /// Содержит ли нод зарезервированные операции SMB
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        [ProducesResponseType(200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("protocols/smb/shareReservations")]
        public IActionResult HasReservationsSMB([FromQuery][Required] string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                // The service answers a yes or no question. False gives 204 No Content, true gives
                // 200 with an empty body, so clients must read the status code, not a payload.
                if (!_sharesService.HasFileShareReservationsSMB(nodeId))
                {
                    return NoContent();
                }

                return Ok();
            });
        }

        /// <summary>
        /// Содержит ли нод зарезервированные операции NFS
        /// </summary>
        /// <param name="nodeId">Идентификатор нода</param>
        [ProducesResponseType(200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 421)]
        [HttpGet]
        [Authorize]
        [Route("protocols/nfs/shareReservations")]
        public IActionResult HasReservationsNFS([FromQuery][Required] string nodeId)
        {
            // Same node id guard as the SMB variant; a missing id never reaches the NFS
            // reservation lookup.
            if (string.IsNullOrEmpty(nodeId))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                if (!_sharesService.HasFileShareReservationsNFS(nodeId))
                {
                    return NoContent();
                }

                return Ok();
            });
        }

        /// <summary>
        /// Удалить резервацию SMB
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpDelete]
        [Authorize]
        [Route("protocols/smb/shareReservations")]
        public IActionResult RemoveReservationSMB([FromBody] FileShareReservationDeleteParams pars)
        {
            // This DELETE takes its parameters from the request body, not the URL. The reservation
            // to drop is named by a non-empty ReservationCode on the given node, and the protocol
            // must be SMB.
            if (pars?.ObjectType != "delete_file_share_reservation.1.0" ||
                pars?.FileShareType != FileShareType.SMB ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.ReservationCode))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.RemoveFileShareReservation(pars));
            });
        }

        /// <summary>
        /// Удалить резервацию NFS
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpDelete]
        [Authorize]
        [Route("protocols/nfs/shareReservations")]
        public IActionResult RemoveReservationNFS([FromBody] FileShareReservationDeleteParams pars)
        {
            // Same check as the SMB reservation delete; both protocols then use the single
            // RemoveFileShareReservation call, told apart by FileShareType.
            if (pars?.ObjectType != "delete_file_share_reservation.1.0" ||
                pars?.FileShareType != FileShareType.NFS ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.ReservationCode))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.RemoveFileShareReservation(pars));
            });
        }

        /// <summary>
        /// Изменить общий ресурс SMB
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPut]
        [Authorize]
        [Route("protocols/smb/shares")]
        public IActionResult UpdateSMB([FromBody] FileShareUpdateParamsSMB pars)
        {
            // An update needs a non-empty ReservationCode and a non-empty FileShareUid besides the
            // node id. The controller checks only that they are present, not that the code belongs
            // to an existing reservation.
            if (pars?.ObjectType != "file_share_update_settings_smb.1.0" ||
                pars?.FileShareType != FileShareType.SMB ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.ReservationCode) ||
                string.IsNullOrEmpty(pars?.FileShareUid))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.UpdateFileShareSMB(pars));
            });
        }

        /// <summary>
        /// Изменить общий ресурс NFS
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPut]
        [Authorize]
        [Route("protocols/nfs/shares")]
        public IActionResult UpdateNFS([FromBody] FileShareUpdateParamsNFS pars)
        {
            // NFS counterpart of the SMB update check; the ObjectType must be
            // "file_share_update_settings_nfs.1.0", which differs from the SMB string only in its
            // suffix.
            if (pars?.ObjectType != "file_share_update_settings_nfs.1.0" ||
                pars?.FileShareType != FileShareType.NFS ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.ReservationCode) ||
                string.IsNullOrEmpty(pars?.FileShareUid))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.UpdateFileShareNFS(pars));
            });
        }

        /// <summary>
        /// Удалить общий ресурс SMB
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpDelete]
        [Authorize]
        [Route("protocols/smb/shares")]
        public IActionResult RemoveFileShareSMB([FromBody] FileShareDeleteParams pars)
        {
            // A share is deleted by FileShareUid on a node. SMB and NFS delete bodies share one
            // ObjectType, so only FileShareType separates them, and here it must be SMB.
            if (pars?.ObjectType != "delete_file_share.1.0" ||
                pars?.FileShareType != FileShareType.SMB ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.FileShareUid))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                // One service method deletes shares of both protocols; it receives the same
                // parameters the NFS route passes, with FileShareType telling them apart.
                return TaskResult(_sharesService.RemoveFileShare(pars));
            });
        }

        /// <summary>
        /// Удалить общий ресурс NFS
        /// </summary>
        /// <param name="pars">Параметры для выполнения операции</param>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpDelete]
        [Authorize]
        [Route("protocols/nfs/shares")]
        public IActionResult RemoveFileShareNFS([FromBody] FileShareDeleteParams pars)
        {
            // Same check as the SMB delete except that FileShareType must be NFS.
            if (pars?.ObjectType != "delete_file_share.1.0" ||
                pars?.FileShareType != FileShareType.NFS ||
                string.IsNullOrEmpty(pars?.NodeId) ||
                string.IsNullOrEmpty(pars?.FileShareUid))
            {
                return BadRequest(WRONG_INCOME_PARAMS);
            }

            return ExecuteAndHandle(() =>
            {
                return TaskResult(_sharesService.RemoveFileShare(pars));
            });
        }

        #endregion

        #region Private method

        /// <summary>
        /// Runs the given delegate and turns an exception into a response. The specific
        /// FileShareServiceException is caught first, so its State becomes the HTTP status as is: a
        /// State of 421 gives a 421 response whose body is the exception message. No other line of
        /// this controller produces the 421 that the read actions declare.
        /// </summary>
        private IActionResult ExecuteAndHandle(Func<IActionResult> positiveCase)
        {
            try
            {
                return positiveCase.Invoke();
            }
            catch (FileShareServiceException ex)
            {
                return StatusCode(ex.State, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception, including one raised inside TaskResult, becomes 500 with
                // the exception message as the body.
                return StatusCode((int)HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Builds a 201 Created response with a relative Location of tasks/{TaskId} and the whole
        /// result as the body, so a TaskId of 42 yields Location tasks/42. A null res throws when
        /// TaskId is read, and because every caller runs inside ExecuteAndHandle, that surfaces as
        /// 500.
        /// </summary>
        private IActionResult TaskResult(AsyncOperationResult res)
        {
            return Created($"tasks/{res.TaskId}", res);
        }

        #endregion
    }
}
