/*
 * ASP.NET Core controller serving the users resource under api/v{version}/users, with
 * authorization required on the class and again on each action. Every write action hands its
 * request body to IAccountService or IUserAccessControlService. It takes back an object carrying a
 * TaskId and answers 201 Created, with a Location of /tasks/{TaskId} and that object as the body,
 * so clients follow the task rather than waiting for the change. Read actions return the service
 * result with 200 OK. Both services come in through the constructor, and every action uses one of
 * them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Log;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.TableViewAdapters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// Контроллер для работы с пользователями
    /// </summary>
    [ApiController
        , ApiVersion("1.0")
        , Route("api/v{version:apiVersion}/users")
        , Produces("application/json")
        , Authorize]
    public class UsersController : ControllerBase
    {

        /// <summary>
        /// Экземпляр интерфейса для работы с учётными данными пользователя
        /// </summary> 
        private IAccountService _accountService;

        /// <summary>
        /// Экземпляр сервиса для работы с правами доступа
        /// </summary>
        private IUserAccessControlService _userAccessControlService;

        /// <summary>
        /// Основной логгер
        /// </summary>
        private NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();


        /// <summary>
        /// Конструктор контроллера
        /// </summary>
        public UsersController(IAccountService accountService, IUserAccessControlService userAccessControlService)
        {
            // The DI container supplies both services; actions call them without null checks, so
            // they must be registered for every request.
            _accountService = accountService;
            _userAccessControlService = userAccessControlService;
        }


        /// <summary> 
        /// Создаёт учётные данные обычного пользователя VSA (не является 
        /// пользователем операционной системы, не обладает login ключами)
        /// </summary>
        /// <param name="creationContext">Параметры создания</param>
        [HttpPost, Route("createUser"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult CreateUser([FromBody] UserCreationContext creationContext)
        {
            // The body goes to the service unchecked here, unlike EditUser; any validation of the
            // creation context happens in framework model binding or inside the service.
            var task = _accountService.CreateUser(creationContext);

            // Example: a returned TaskId of 42 gives Location "/tasks/42", and the task object is
            // the body of the 201 response.
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Создаёт учётные данные привилегированного пользователя VSA, 
        /// обладающего login ключами. <br />
        /// Привилегированный пользователь не является пользователем операционной системы.
        /// </summary>
        /// <param name="creationContext">Параметры создания</param>
        [HttpPost, Route("createPrivilegedUser"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult CreatePrivilegedUser([FromBody] PrivilegedUserCreationContext creationContext)
        {
            // Same pattern as CreateUser, but the service receives the privileged context, which
            // is the variant that carries login keys.
            var task = _accountService.CreatePrivilegedUser(creationContext);
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Возвращает список пользователей VSA, имеющих доступ к запрошенному узлу
        /// </summary>
        [HttpGet, Route(""), Authorize]
        [ProducesResponseType(200, Type = typeof(CollectionContainer<UserAccessDataTableView>))]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult GetUsers([FromQuery]string nodeId)
        {
            // nodeId comes from the query string and is passed on as is, so a request without it
            // gives the service null.
            var users = _accountService.GetUsers(nodeId);
            // The resource id is looked up by the UserAccessData type, not by the view type sent
            // back, and travels with the items in the container.
            string resId = ResourceDescriptionProvider.GetResourceId<UserAccessData>();
            // Each returned user is wrapped in a UserAccessDataTableView through LINQ Select, so
            // the response has the table-view shape instead of the raw UserAccessData.
            var container = new CollectionContainer<UserAccessDataTableView>(
                users.Select(p => new UserAccessDataTableView(p)),
                resId
                );
            // An empty user list still gives 200 with an empty container.
            return Ok(container);
        }

        /// <summary>
        /// Осуществляет изменение учётных данных пользователя VSA
        /// </summary>
        [HttpPost, Route("editUser"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult EditUser([FromBody] UserEditContext editContext)
        {
            // A null body or failed model validation gives a bare 400 before the account service
            // is called, so no task is created.
            if (editContext == null || !ModelState.IsValid)
            {
                return BadRequest();
            }

            // The 201 response only means the edit task was created, not that the edit has
            // finished.
            var task = _accountService.EditUser(editContext);
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Осуществляет изменение привилегированного пользователя VSA
        /// </summary>  
        [HttpPost, Route("editPrivilegedUser"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult EditPrivilegedUser([FromBody] PrivilegedUserEditContext editContext)
        {

            // Same guard as EditUser: a null or invalid privileged edit context ends with 400 and
            // the service is not called.
            if (editContext == null || !ModelState.IsValid)
            {
                return BadRequest();
            }
            // Privileged edits go to their own service method, separate from ordinary user edits.
            var task = _accountService.EditPrivilegedUser(editContext);
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Удаляет из иерархии узлов записи с учётными данными пользователей
        /// </summary>
        [HttpPost, Route("removeUsers"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult RemoveUsers([FromBody] IEnumerable<UserNodeIdentity> users)
        {
            // The whole collection of user/node identities is handed over in one call and gives a
            // single task for the whole removal.
            var task = _accountService.RemoveUsers(users);
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Осуществляет редактирование прав доступа пользователя к конкретному узлу или ко всем
        /// </summary>
        [HttpPost, Route("access/changeUserAccess"), Authorize]
        [ProducesResponseType(200, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        public IActionResult EditUserAccess([FromBody] UserAccessEditContext editContext)
        {
            // Access changes go to the access-control service, not the account service, and the
            // request body is not checked here.
            var task = _userAccessControlService.ChangeUserAccess(editContext);
            return Created($"/tasks/{task.TaskId}", task);
        }

        /// <summary>
        /// Возвращает список ролей пользователей VSA
        /// </summary>
        [HttpGet, Route("access/roles"), Authorize]
        [ProducesResponseType(200, Type = typeof(IEnumerable<AccessRole>))]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult GetRoles()
        {
            // The roles returned by the service are sent back as they are, with no wrapping
            // container.
            IEnumerable<AccessRole> res = _userAccessControlService.GetRoles();
            return Ok(res);
        }

        /// <summary>
        /// Возвращает список доступных разрешений пользователей VSA
        /// </summary>
        [HttpGet, Route("access/permissions"), Authorize]
        [ProducesResponseType(200, Type = typeof(IEnumerable<Permissions>))]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult GetPermissions()
        {
            // Unlike GetUsers, the permissions come back as the bare service result, without a
            // resource id.
            var res = _userAccessControlService.GetPermissions();
            return Ok(res);
        }

        /// <summary>
        /// Осуществляет изменение SSH доступа пользователя
        /// </summary>
        [HttpPost, Route("access/changeUserSshAccess"), Authorize]
        [ProducesResponseType(201, Type = typeof(AsyncOperationResult))]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]

        public IActionResult ChangeUserSshPermissions([FromBody] SetUserSshParams userSshParams)
        {
            // SSH settings go through the access-control service and, like the other writes, give
            // back a task for the client to track at /tasks/{TaskId}.
            var task = _userAccessControlService.ChangeUserSshConfig(userSshParams);
            return Created($"/tasks/{task.TaskId}", task);
        }
    }
}
