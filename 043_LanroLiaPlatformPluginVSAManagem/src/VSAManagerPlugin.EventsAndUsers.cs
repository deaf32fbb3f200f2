/*
 * Exposes plugin command handlers for storage alerts, the event log, user accounts, access groups,
 * roles and permissions. Each handler is a thin synchronous adapter over the shared
 * _frontController. A typical handler builds a command context from the execution context, blocks
 * on the controller's task with GetAwaiter().GetResult(), maps the outcome through
 * _componentsModelMapper and wraps it in a DtoOperationResult. Most handlers catch any exception,
 * log its message at Error and its stack trace at a lower level, and return a failed result
 * carrying the message instead of throwing. GetPagedEvents has no such catch, so its exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Configuration;

using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Configuration;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Common.Security;
using LanroLia.DTO;
using LanroLia.Utils;

using UserManagement.DTO;

using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;

using CommandContext = LanroLia.Common.Command.CommandContext;
using ModelsAccessGroup = RoleBasedAccessControlProvider.Models.AccessGroup;
using RoleType = RoleBasedAccessControlProvider.RoleType;


namespace LanroLia.Platform.Plugin.VSAManagement
{
    public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
    {
        /// <summary>
        /// Gets storage alerts.
        /// </summary>
        [PluginCommandHandler("GetStorageAlerts", new[] { "storage" }, false)]
        public DtoOperationResult GetStorageAlerts(string nodeId, ICommandExecutionContext context)
        {
            // The try covers building the context, calling the controller and mapping the result.
            // A failure in any of them therefore ends in the failed result below rather than an
            // exception. That includes the ArgumentNullException that Select throws if the
            // controller yields a null sequence.
            try
            {
                Logger.DebugMethodStarted("Get Storage Alerts");

                // Unlike the user handlers further down, which build a new CommandContext inline,
                // this one gets its context from GetCommandContext.
                var commandContext = GetCommandContext(context);
                // Blocking with GetAwaiter().GetResult() rethrows the task's own exception rather
                // than an AggregateException. So ex.Message in the catch is the controller's
                // message, not a wrapper's.
                var alerts = _frontController.GetStorageAlerts(nodeId, commandContext).GetAwaiter().GetResult();

                Logger.DebugMethodFinished("GetStorageAlerts");

                // Each controller alert is mapped one by one into a DtoActionableStorageAlert. An
                // empty alert sequence yields an empty DtoList, which is still reported as
                // completed.
                return DtoOperationResult.Completed(
                    new DtoList<DtoActionableStorageAlert>(alerts.Select(x => _componentsModelMapper.Map<DtoActionableStorageAlert>(x)).ToList()),
                    GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                // Only the message is logged at Error level. The stack trace goes to Debug, so it
                // is written only when debug logging is enabled.
                Logger.Error($"Unable to get alerts. Details: '{ex.Message}'.");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                // The failed result carries the exception message and the same return reference
                // value that the success path attaches.
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        #region ServiceHost
        /// <summary>
        /// Returns one page of events as a string, with paging driven by the Order, PageSize and
        /// PageNumber of pagination. There is no try/catch here, so a null pagination or a
        /// controller failure surfaces to the caller as an exception instead of a failed
        /// DtoOperationResult.
        /// </summary>
        [PluginCommandHandler("GetPagedEvents", new[] { "console" }, false)]
        public DtoOperationResultBase<string> GetPagedEvents(DtoPaginationParams pagination, string nodeId, ICommandExecutionContext context)
        {
            var commandContext = GetCommandContext(context);
            // The log line dereferences pagination before any controller call, so a null argument
            // fails here. For example, PageSize 20 and PageNumber 3 produce "Page Size 20, Page
            // Number 3" in the message.
            Logger.Debug($"Get Events [Order Direction {pagination.Order.ToString()}, Page Size {pagination.PageSize}, Page Number {pagination.PageNumber}].");
            var events = _frontController.GetEvents(pagination, nodeId, commandContext).GetAwaiter().GetResult();
            // The controller's events string is passed through unchanged as the payload.
            return DtoOperationResultBase<string>.Completed(events, GetReturnReferenceValue(context.Metadata));
        }

        /// <summary>
        /// Create event record in event log.
        /// </summary>
        [PluginCommandHandler("CreateEvent", null, false)]
        public DtoOperationResult CreateEvent(DtoEventCreateParams eventCreateParams, ICommandExecutionContext context)
        {
            // Any return value from the controller call is ignored. Success means only that the
            // call returned without throwing, and the payload is null.
            try
            {
                _frontController.CreateEvent(eventCreateParams);
                return DtoOperationResult.Completed(null, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in CreateEvent: {ex.Message}");
                // The stack trace is logged at Trace level here, while the other handlers use
                // Debug.
                Logger.Trace($"Error in CreateEvent: {ex.StackTrace}");
                
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }
        #endregion

        #region User and group management

        #region Users management

        /// <summary>
        /// Writes a CreateUser event-log entry, creates the account, and returns the controller's
        /// user identity as the payload.
        /// </summary>
        [PluginCommandHandler("CreateUser", new[] { "account" }, true)]
        public DtoOperationResult CreateUser(DtoUserCreationContext creationContext, ICommandExecutionContext context)
        {
            // The CommandContext is built outside the try from the caller's cancel token, progress
            // reporter and metadata. A null context therefore throws here before the catch could
            // turn it into a failed result.
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Create user '{creationContext.Username}'");
                // The event-log entry is written before the account is created, so a failed
                // creation still leaves an entry behind. Moving this after the creation call would
                // record only successful creations.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.CreateUser, context.Metadata, ELogEventSeverity.Info, LocalizationResources.Info.CREATE_USER);
                var userIdentity = _frontController.CreateUserAsync(creationContext, operationContext).GetAwaiter().GetResult();
                // Complete is given only the identity, so no return reference value from the
                // metadata is attached on success, whereas the failure path attaches one.
                return DtoOperationResult.Complete(userIdentity);
            }
            catch (Exception ex)
            {
                // The error log includes the requested username and full name, so a failed
                // creation can be traced back to its input.
                Logger.Error($"Failed to create user. [Username:'{creationContext.Username}', Full name: '{creationContext.FullName}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Follows the same flow as CreateUser but writes no event-log entry. The account fields
        /// sit one level down in AccountCreationContext.
        /// </summary>
        [PluginCommandHandler("CreatePrivilegedUser", new[] { "account" }, true)]
        public DtoOperationResult CreatePrivilegedUser(DtoPrivilegedUserCreationContext creationContext, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Create privileged user '{creationContext.AccountCreationContext.Username}'");

                // The controller returns its own user model, which still has to be mapped before
                // it can be sent back.
                var user = _frontController.CreatePrivilegedUserAsync(creationContext, operationContext).GetAwaiter().GetResult();

                // The user is mapped to DtoUserIdentity before returning, whereas CreateUser
                // returns the controller's value as is.
                return DtoOperationResult.Complete(_componentsModelMapper.Map<DtoUserIdentity>(user));
            }
            catch (Exception ex)
            {
                var ctx = creationContext.AccountCreationContext;
                Logger.Error($"Failed to create user. [Username:'{ctx.Username}', Full name: '{ctx.FullName}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Returns the access data that the controller reports for the given node, wrapped in a
        /// DtoContainerList. An exception yields a failed result with its message.
        /// </summary>
        [PluginCommandHandler("GetUsers", new[] { "account" }, false)]
        public DtoOperationResult GetUsers(string nodeId, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var usersAccessData = _frontController.GetUsersAccessDataAsync(nodeId, operationContext).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(new DtoContainerList<DtoUserAccessData>(usersAccessData), GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to get users. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Single-user counterpart of GetUsers: the user is looked up by node identity, and the
        /// access data is wrapped in a DtoContainer rather than a list.
        /// </summary>
        [PluginCommandHandler("GetUser", new[] { "account" }, false)]
        public DtoOperationResult GetUser(DtoUserNodeIdentity userIdentity, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var usersAccessData = _frontController.GetUserAccessData(userIdentity, operationContext).GetAwaiter().GetResult();
                return DtoOperationResult.Completed(new DtoContainer<DtoUserAccessData>(usersAccessData), GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to get user. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// The whole batch of identities goes to the controller in one call. A single exception
        /// fails the entire command, and the result carries no per-user outcome.
        /// </summary>
        [PluginCommandHandler("RemoveUsers", new[] { "account" }, true)]
        public DtoOperationResult RemoveUsers(IEnumerable<DtoUserNodeIdentity> usersIdentity, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            Logger.Info($"Start user removing.");

            try
            {
                _frontController.RemoveUsersAsync(usersIdentity, operationContext).GetAwaiter().GetResult();

                // On success the literal true is passed where other handlers pass
                // GetReturnReferenceValue(context.Metadata). The same literal appears in the edit,
                // access-rule and group-changing handlers below.
                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to remove user. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Lets a caller edit only their own account. The request is rejected unless the caller ID
        /// in the metadata matches the Id of the target user.
        /// </summary>
        [PluginCommandHandler("EditUser", new[] { "accountBase" }, true)]
        public DtoOperationResult EditUser(DtoUserEditContext editContext, ICommandExecutionContext context)
        {
            // The check compares CallerID's string form against the identity's Id with an ordinal,
            // case-sensitive match. For example, caller 42 editing Id "42" proceeds, while editing
            // Id "17" returns the permission error without reaching the controller. The check sits
            // outside the try, so a null UserIdentity throws instead of returning a failed result.
            if (context.Metadata.CallerID.ToString() != editContext.UserIdentity.Id)
            {
                // The rejection uses the localized not-enough-permissions message and still
                // attaches the return reference value, so it has the same shape as other failures.
                return new DtoOperationResult(false, LocalizationResources.Error.ERR_MSG_NOT_ENOUGH_PERMISSIONS_FOR_USER_EDIT, GetReturnReferenceValue(context.Metadata), true);
            }

            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Edit user '{editContext.Username}'");
                _frontController.EditUserAsync(editContext, operationContext).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to edit user. [User: {editContext.UserIdentity.Name}, origin: {editContext.UserIdentity.OriginSystem}, Username:'{editContext.Username}', First name: '{editContext.FullName}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Edits a privileged account through EditPrivilegedUserAsync. Unlike EditUser, this method
        /// performs no caller-identity comparison before calling the controller.
        /// </summary>
        [PluginCommandHandler("EditPrivilegedUser", new[] { "account" }, true)]
        public DtoOperationResult EditPrivilegedUser(DtoPrivilegedUserEditContext editContext, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            try
            {
                Logger.Info($"Edit privileged user '{editContext.Username}'");
                _frontController.EditPrivilegedUserAsync(editContext, operationContext).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to edit user. [User: {editContext.UserIdentity.Name}, origin: {editContext.UserIdentity.OriginSystem}, Username:'{editContext.Username}', Full name: '{editContext.FullName}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }
        #endregion

        #region access managment

        /// <summary>
        /// Passes the whole access edit context to ChangeUserRolesAsync. Both the log and the error
        /// identify the user by Name and OriginSystem.
        /// </summary>
        [PluginCommandHandler("ChangeUserAccess", new[] { "account" }, true)]
        public DtoOperationResult ChangeUserAccess(DtoUserAccessEditContext editContext, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Edit user access. [Username: '{editContext.User.Name}]'");

                _frontController.ChangeUserRolesAsync(editContext, operationContext).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to change user access. [User: {editContext.User.Name}, origin: {editContext.User.OriginSystem}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// Registers access rules for a user given by name and origin system with the supplied role
        /// types. RegisterUser is called synchronously, receives no command context, and gets an
        /// empty string sequence as its last argument.
        /// </summary>
        [PluginCommandHandler("RegisterUserAccessRules", new[] { "account" }, true)]
        public DtoOperationResult RegisterUserAccessRules(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Register user access. [Username: '{userName}]'");

                _frontController.RegisterUser(userName, originSystem, roleNames, Enumerable.Empty<string>());

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to register user. [User: {userName}, origin: {originSystem}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Removes the access registration for the given identity through a synchronous controller
        /// call; the user's Name and OriginSystem are used only for logging.
        /// </summary>
        [PluginCommandHandler("UnregisterUserAccessRules", new[] { "account" }, true)]
        public DtoOperationResult UnregisterUserAccessRules(IUserIdentity user, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Unregister user access. [Username: '{user.Name}]'");
                _frontController.UnregisterUser(user);

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to unregister user. [User: {user.Name}, origin: {user.OriginSystem}']. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Reads the groups synchronously and maps them item by item to DtoAccessGroup. An empty
        /// group list yields an empty container that is still reported as completed.
        /// </summary>
        [PluginCommandHandler("GetGroups", new[] { "account" }, false)]
        public DtoOperationResult GetGroups(ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var groups = _frontController.GetGroups();
                return DtoOperationResult.Completed(new DtoContainerList<DtoAccessGroup>(_componentsModelMapper.MapItems<DtoAccessGroup>(groups)), GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to get groups. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Hands the request DTO to CreateGroup without mapping it first, together with the
        /// inline-built command context.
        /// </summary>
        [PluginCommandHandler("CreateAccessGroup", new[] { "account" }, true)]
        public DtoOperationResult CreateAccessGroup(DtoGroupCreationContext creationContext, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Create access group. [Name: '{creationContext.GroupName}]'");

                _frontController.CreateGroup(creationContext, operationContext);

                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to create access group. [Name: {creationContext.GroupName}]. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        [PluginCommandHandler("EditAccessGroup", new[] { "account" }, true)]
        public DtoOperationResult EditAccessGroup(DtoGroupEditContext editContext, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Edit access group.'");

                // The request DTO is mapped to the internal GroupEditContext before the call,
                // whereas CreateAccessGroup passes its DTO over unmapped.
                _frontController.EditGroup(_componentsModelMapper.Map<GroupEditContext>(editContext), operationContext);
                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to edit access group. [Name: {editContext.GroupName}]. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// The command is registered under the name RemoveAccessGroup, while the method is
        /// RemoveAccessGroups. Callers address it by the command name, and all groups are removed
        /// in a single controller call.
        /// </summary>
        [PluginCommandHandler("RemoveAccessGroup", new[] { "account" }, true)]
        public DtoOperationResult RemoveAccessGroups(IEnumerable<DtoGroupIdentity> groups, ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Remove access groups.'");

                _frontController.RemoveGroups(groups, operationContext);
                return DtoOperationResult.Completed(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to remove access groups. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// Blocks on GetRolesAsync and maps each returned role to DtoAccessRole inside a
        /// DtoContainerList.
        /// </summary>
        [PluginCommandHandler("GetRoles", new[] { "account" }, false)]
        public DtoOperationResult GetRoles(ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var roles = _frontController.GetRolesAsync(operationContext).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(new DtoContainerList<DtoAccessRole>(_componentsModelMapper.MapItems<DtoAccessRole>(roles)), GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to get roles. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// Reads permissions synchronously and maps each one to DtoPermissions. Failures are logged
        /// with the same text as GetRoles, so the log alone does not tell the two apart.
        /// </summary>
        [PluginCommandHandler("GetPermissions", new[] { "account" }, false)]
        public DtoOperationResult GetPermissions(ICommandExecutionContext context)
        {
            var operationContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var permissions = _frontController.GetPermissions();

                return DtoOperationResult.Completed(new DtoContainerList<DtoPermissions>(_componentsModelMapper.MapItems<DtoPermissions>(permissions)), GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to get roles. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }


        /// <summary>
        /// Wraps the controller's boolean answer for the given user and role set in a
        /// DtoUserContainsAnyRoleResult. No command context is built for this call.
        /// </summary>
        [PluginCommandHandler("UserContainsAnyRole", null, false)]
        public DtoOperationResult UserContainsAnyRole(IUserIdentity user, IEnumerable<DtoRoleType> roles, ICommandExecutionContext context)
        {
            try
            {
                // The DTO role types are mapped as a whole sequence to the access-control RoleType
                // before the check, so an unmappable value fails here and becomes a failed result.
                var rolesToCheck = _componentsModelMapper.Map<IEnumerable<RoleType>>(roles);
                var result = _frontController.UserContainsAnyRole(user, rolesToCheck).GetAwaiter().GetResult();

                return DtoOperationResult.Completed(new DtoUserContainsAnyRoleResult { ContainsAnyRole = result }, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to check roles. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }
        #endregion

        #endregion
    }
}
