/*
 * Exposes user accounts, access-control rules, groups, SSH access and volume ownership on the
 * local storage node. It draws these from an account controller, an access-control manager, a
 * validator, an SSH configurator and the local appliance. Public methods map incoming DTOs with
 * _mapper and run private *Command methods inside _syncLocker: write locks for changes, read locks
 * for queries. Node-bound results get this node's Id and host name. The constructor re-raises the
 * collaborators' events, registers preconfigured access, then registers every account that has no
 * access-control record. Most changes write a success or error event-log entry and rethrow any
 * failure.
 */
using AccountProvider.Models;
using AccountProvider.vCenter.Models;
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.Models;
using RoleBasedAccessControlProvider.Persistence.EntityFramework;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    /// <summary>
    /// Implements the local, node and general user-controller contracts in one object, so all three
    /// share one lock and one set of collaborators.
    /// </summary>
    internal class UserController : ILocalUserController, INodeUserController, IUserController
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private IUserAccountController _userAccountController;
        private IUserAccessControlManager _accessControlManager;
        private IAccessActionValidator _actionValidator;
        private IPreconfiguredAccessRegistrator _preconfiguredAccessRegistrator;
        private ISshConfigurator _sshConfigurator;
        private ComponentsModelMapper _mapper;
        /// <summary>
        /// Recursion is supported because locked paths re-enter the lock on the same thread.
        /// RemoveGroups calls the public RemoveGroup, and RegisterUserOrUpdate takes the write lock
        /// again inside ChangeUserRoles and the vCenter registration. With NoRecursion these nested
        /// acquisitions would throw LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim _syncLocker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private IStorageAppliance _localAppliance;

        /// <summary>
        /// The local appliance's Id. It is the only node id the node-scoped queries accept, and it
        /// is stamped on every DTO this class returns.
        /// </summary>
        public string NodeId => _localAppliance.Id;

        public event Action<UserAddedEventArgs> UserAdded;
        public event Action<UserChangedArgs<IUserIdentity>> UserChanged;
        public event Action<PermissionsChangeEventArgs> PermissionsChanged;
        public event Action<UserRemovedEventArgs> UserRemoved;

        public UserController(IUserAccountController userAccountController,
                              IUserAccessControlManager userAccessControlManager,
                              IAccessActionValidator actionValidator,
                              IPreconfiguredAccessRegistrator preconfiguredAccessRegistrator,
                              ISshConfigurator sshConfigurator,
                              ComponentsModelMapper mapper,
                              IStorageAppliance localNode)
        {
            _userAccountController = userAccountController;
            _accessControlManager = userAccessControlManager;
            _actionValidator = actionValidator;
            _preconfiguredAccessRegistrator = preconfiguredAccessRegistrator;
            _sshConfigurator = sshConfigurator;
            _mapper = mapper;
            _localAppliance = localNode;

            // Delegates run in subscription order, so a vCenter user's default permissions are
            // registered before this class's UserAdded subscribers are notified of that user.
            _userAccountController.UserAdded += OnVCenterUserAdded;
            _userAccountController.UserAdded += RaiseUserAddedEvent;
            _userAccountController.UserRemoved += RaiseUserRemoveEvent;
            _userAccountController.UserChanged += RaiseUserChangedEvent;

            _accessControlManager.PermissionsChanged += RaisePermissionsChangedEvent;

            // Preconfigured access is registered before the sweep below. Whatever it records is
            // therefore already in the access-control list when RegisterAllAvailableUsers compares
            // accounts against that list.
            _preconfiguredAccessRegistrator.RegisterConfiguredAccess();
            RegisterAllAvailableUsers();
        }

        public Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext)
        {
            var mappedCreationContext = _mapper.Map<UserCreationContext>(creationContext);
            // The account creation and its access-control registration run under one write lock,
            // so no reader sees the account without its record.
            var userIdentity = _syncLocker.ExecuteInWriteLock(() =>
            {
                return CreateUserCommand(mappedCreationContext, commandContext);
            });

            // The result is computed synchronously and wrapped. The returned identity carries this
            // node's Id.
            return Task.FromResult(MapToUserNodeIdentity(userIdentity));
        }

        public Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext)
        {
            // Unlike CreateUserAsync, this path validates the request, writes event-log entries
            // and applies the requested roles and groups.
            var mappedCreationContext = _mapper.Map<PrivilegedUserCreationContext>(creationContext);
            var userIdentity = _syncLocker.ExecuteInWriteLock(() =>
            {
                return CreatePrivilegedUserCommand(mappedCreationContext, commandContext);
            });

            return Task.FromResult(MapToUserNodeIdentity(userIdentity));
        }

        /// <summary>
        /// Takes no lock itself. Each user is removed through RemoveUser, which takes the write
        /// lock per user, so other writers can run between two removals.
        /// </summary>
        public Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext context)
        {
            return RemoveUsersCommandAsync(users, context);
        }

        public bool RemoveUser(DtoUserNodeIdentity user, ICommandContext context)
        {
            // The async removal is blocked on inside the write lock. This keeps the lock's exit on
            // the thread that entered it, which ReaderWriterLockSlim requires.
            return _syncLocker.ExecuteInWriteLock(() => 
            {
                return RemoveUserCommandAsync(user, context).GetAwaiter().GetResult();
            });
        }

        public Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext)
        {
            var mappedEditContext = _mapper.Map<UserEditContext>(editContext);
            // The account edit and its event-log entry both happen before the returned task, which
            // is already completed.
            _syncLocker.ExecuteInWriteLock(() => EditUserCommand(mappedEditContext, commandContext));

            return Task.CompletedTask;
        }

        public Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext)
        {
            var mappedEditContext = _mapper.Map<PrivilegedUserEditContext>(editContext);
            // Access changes and the account edit run synchronously under the write lock, so the
            // returned task only signals completion.
            _syncLocker.ExecuteInWriteLock(() => EditPrivilegedUserCommandAsync(mappedEditContext, commandContext).GetAwaiter().GetResult());

            return Task.CompletedTask;
        }

        public Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext commandContext)
        {
            // A null or empty nodeId means the local node. For example, "" passes, while any id
            // other than NodeId is logged and rejected with ArgumentException.
            if (!string.IsNullOrEmpty(nodeId) && nodeId != NodeId)
            {
                _logger.Error($"Incorrect nodeId. Current instance can work with the local node with ID '{NodeId}'.");
                throw new ArgumentException($"Incorrect nodeId. Current instance can work with the local node with ID '{NodeId}'.");
            }

            // GetUsersCommand materialises the list, so the account enumeration happens while the
            // read lock is held.
            var users = _syncLocker.ExecuteInReadLock(GetUsersCommand);

            var usersDto = _mapper.MapItems<DtoUserNode>(users, true);

            // FillNodeData is lazy. NodeId and NodeName are set on each DTO only as the caller
            // enumerates the result.
            return Task.FromResult(FillNodeData(usersDto));
        }

        public async Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext commandContext)
        {
            // Same node check as GetUsersAsync: an empty id means the local node.
            if (!string.IsNullOrEmpty(nodeId) && nodeId != NodeId)
            {
                _logger.Error($"Incorrect nodeId. Current instance can work with the local node with ID '{NodeId}'.");
                throw new ArgumentException($"Incorrect nodeId. Current instance can work with the local node with ID '{NodeId}'.");
            }

            // Runs outside _syncLocker. The SSH-allowed names are fetched once for the whole list
            // rather than once per user.
            var userAccessData = await GetUsersAccessDataCommandAsync();

            var userAccessDataDto = _mapper.MapItems<DtoUserAccessData>(userAccessData, true);

            return FillNodeData(userAccessDataDto);
        }

        /// <summary>
        /// Has no node check. The identity is looked up directly in the account controller.
        /// </summary>
        public async Task<DtoUserAccessData> GetUserAccessDataAsync(DtoUserNodeIdentity userIdentity, ICommandContext commandContext)
        {
            var userAccessData = await GetUserAccessDataCommandASync(userIdentity);

            var userAccessDataDto = _mapper.Map<DtoUserAccessData>(userAccessData);

            return FillNodeData(userAccessDataDto);
        }

        public IEnumerable<IAccessGroup> GetGroups()
        {
            return _syncLocker.ExecuteInReadLock(GetGroupsCommand);
        }

        public Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext commandContext)
        {
            return Task.FromResult(_syncLocker.ExecuteInReadLock(GetRolesCommand));
        }

        public IEnumerable<Permissions> GetPermissions()
        {
            return _syncLocker.ExecuteInReadLock(GetPermissionsCommand);
        }

        /// <summary>
        /// Resolves the user's access data, which includes an SSH query, before comparing roles.
        /// </summary>
        public Task<bool> UserContainsAnyRole(DtoUserNodeIdentity user, IEnumerable<RoleType> roles)
        {
            return UserContainsAnyRoleCommandAsync(user, roles);
        }

        /// <summary>
        /// Registers the name as editable, with no access modifiers, under the write lock.
        /// </summary>
        public void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
        {
            _syncLocker.ExecuteInWriteLock(() => RegisterEditableUserCommand(userName, originSystem, roleNames, groupsIds));
        }

        public Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext)
        {
            var mappedEditContext = _mapper.Map<UserAccessEditContext>(editContext);
            // Blocking inside the write lock keeps validation, registration and role changes on
            // the lock-owning thread, as the note in ChangeUserRolesCommandAsync requires.
            _syncLocker.ExecuteInWriteLock(() => ChangeUserRolesCommandAsync(mappedEditContext, commandContext).GetAwaiter().GetResult());

            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the user the owner of the volume's mount point (the storage's hardened repository
        /// configuration: owner, 700 permissions, ports).
        /// </summary>
        public async Task AssignUserToVolumeAsync(LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoAssignUserToVolumeParams assignParams, ICommandContext cmdContext)
        {
            // The volume is matched by Id among the appliance's current volumes. An unknown id
            // throws ArgumentException before anything is configured. This method takes no lock.
            var volume = (await _localAppliance.GetStorageVolumesAsync(cmdContext)).FirstOrDefault(p => p.Id == assignParams.VolumeId)
                ?? throw new ArgumentException($"Storage volume '{assignParams.VolumeId}' was not found.");
            var result = await _localAppliance.ConfigureHardenedRepositoryAsync(volume.MountPoint, assignParams.UserName);
            // A non-success result becomes an InvalidOperationException that carries the
            // appliance's message.
            if (!result.IsSuccess())
                throw new InvalidOperationException(result.Message);
        }

        public void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext)
        {
            _syncLocker.ExecuteInWriteLock(() => CreateGroupCommand(creationContext, commandContext));
        }

        public void EditGroup(GroupEditContext editContext, ICommandContext commandContext)
        {
            _syncLocker.ExecuteInWriteLock(() => EditGroupCommand(editContext, commandContext));
        }

        public void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext)
        {
            _syncLocker.ExecuteInWriteLock(() => RemoveGroupsCommand(groups, commandContext));
        }

        public void RemoveGroup(string groupId, ICommandContext commandContext)
        {
            _syncLocker.ExecuteInWriteLock(() => RemoveGroupCommand(groupId, commandContext));
        }

        /// <summary>
        /// Returns local accounts only. Accounts whose origin is exactly "vCenter" are filtered
        /// out, and ToList fixes the list while the caller's lock is held.
        /// </summary>
        private IEnumerable<User> GetUsersCommand()
        {
            var users = _userAccountController.GetUsers();

            return ExcludeVcenterUsers(users).ToList();
        }

        private IEnumerable<User> ExcludeVcenterUsers(IEnumerable<User> users)
        {
            // Lazy filter that uses IsVCenterUser's exact, case-sensitive comparison.
            return users.Where(p => !IsVCenterUser(p));
        }

        private async Task<UserAccessData> GetUserAccessDataCommandASync(IUserIdentity userIdentity)
        {
            // Fetches the account record and then builds its access data. The per-user path asks
            // the SSH configurator about this single name.
            var user = _userAccountController.GetUser(userIdentity);

            return await GetUserAccessDataAsync(user);
        }

        private IEnumerable<IAccessGroup> GetGroupsCommand()
        {
            return _accessControlManager.GetGroups();
        }

        private IEnumerable<AccessRole> GetRolesCommand()
        {
            return _accessControlManager.GetRoles();
        }

        private IEnumerable<Permissions> GetPermissionsCommand()
        {
            return _accessControlManager.GetPermissions();
        }

        private async Task<bool> UserContainsAnyRoleCommandAsync(IUserIdentity userIdentity, IEnumerable<RoleType> roles)
        {
            // Returns true when any requested role equals any role linked to the user. An empty
            // roles sequence yields false.
            var user = await GetUserAccessDataCommandASync(userIdentity);

            return roles.Any(role => user.RolesLinkedToUser.Any(p => role == p.Role));
        }

        private void RegisterUserCommand(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds, bool isEditable, AccessModifiersType modifiersType)
        {
            // Both log lines list the roles and group ids. The sequences are enumerated three
            // times here, counting the registration call.
            _logger.Info($"Attempting to register user access rules. [User: {userName}, Origin: {originSystem}, Roles: {string.Join(", ", roleNames)}, Groups Id: {string.Join(", ", groupsIds)}]");

            _accessControlManager.RegisterUser(userName, originSystem, roleNames, groupsIds, isEditable, modifiersType);

            _logger.Info($"Registration of user access rules is completed. [User: {userName}, Origin: {originSystem}, Roles: {string.Join(", ", roleNames)}, Groups Id: {string.Join(", ", groupsIds)}]");
        }

        private void RegisterEditableUserCommand(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
        {
            // Every public or sweep registration through this helper is editable and carries no
            // modifiers.
            RegisterUserCommand(userName, originSystem, roleNames, groupsIds, true, AccessModifiersType.None);
        }

        private async Task ChangeUserRolesCommandAsync(IUserAccessEditContext editContext, ICommandContext commandContext)
        {
            try
            {
                // Validation runs first, so a rejected edit changes nothing and only the error
                // entry is written. Blocked on rather than awaited: the callers hold the write lock on
                // this thread, and RegisterUserOrUpdate below takes it again (recursion), which a
                // continuation on another thread could not.
                _actionValidator.ValidateUserEditingAsync(editContext).GetAwaiter().GetResult();
                // Registers the user, editable with no modifiers and no roles, if it has no
                // access-control record yet; a registered user keeps its record.
                RegisterUserOrUpdate(editContext.User, Enumerable.Empty<DtoRoleType>(), true, AccessModifiersType.None);
                // Reached only if validation passed and the user has an access-control record.
                // Roles and groups are then applied from the edit context.
                _accessControlManager.ChangeUserRoles(editContext);
                _logger.Info($"Access rights are configured. [Name: {editContext.User.Name}, Origin: {editContext.User.OriginSystem}, Id:{editContext.User.Id}]");

                // The success entry is written only after ChangeUserRoles returns. Any exception
                // before this point leads to the error entry instead.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.UserAccessChanged, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format(Info.USER_ACCESS_CHANGED, editContext.User.Name));
            }
            catch (Exception)
            {
                // The error entry is written for any failure, validation included, and the
                // original exception is rethrown unchanged.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.UserAccessChangingError, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format(Error.ERR_MSG_USER_ACCESS_CHANGING_ERROR, editContext.User.Name));
                throw;
            }
        }

        private void CreateGroupCommand(DtoGroupCreationContext creationContext, ICommandContext commandContext)
        {
            // The group is created as editable.
            _accessControlManager.CreateEditableGroup(creationContext);

            // The context is cast to the generic DtoGroupCreationContext<DtoRoleType> to read its
            // name. Any other runtime type throws InvalidCastException after the group already
            // exists.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.CreateGroup, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                (Info.CREATE_ACCESS_GROUP, ((DtoGroupCreationContext<DtoRoleType>)creationContext).GroupName));
        }

        private void EditGroupCommand(GroupEditContext editContext, ICommandContext commandContext)
        {
            try
            {
                // Validation precedes the edit, so a rejected edit leaves the group unchanged and
                // writes only the error entry.
                _actionValidator.ValidateGroupEditing(editContext);
                _accessControlManager.EditGroup(editContext);
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditGroup, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Info.EDIT_ACCESS_GROUP, editContext.GroupName));
            }
            catch (Exception)
            {
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditGroupError, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Error.ERR_MSG_EDIT_GROUP_ERROR, editContext.GroupName));

                throw;
            }
        }

        private void RemoveGroupsCommand(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext)
        {
            // Groups are removed in order and processing stops at the first failure. Groups
            // removed before it stay removed.
            foreach (var group in groups)
            {
                try
                {
                    // Calls the public RemoveGroup, which re-enters the write lock this thread
                    // already holds.
                    RemoveGroup(group.GroupId, commandContext);
                }
                catch (Exception exception)
                {
                    _logger.Error($"Failed to remove access group. [Id: {group.GroupId}]. (Error:'{exception.Message}')");
                    _logger.Debug($"Stack Trace: {exception.StackTrace}");

                    throw;
                }
            }
        }

        private void RemoveGroupCommand(string groupId, ICommandContext commandContext)
        {
            try
            {
                // Validation runs before removal, so a group that fails validation is kept.
                _actionValidator.ValidateGroupRemoving(groupId);
                _accessControlManager.RemoveGroup(groupId);

                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.RemoveGroup, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Info.REMOVE_ACEESS_GROUP, groupId));
            }
            catch (Exception)
            {
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.RemoveGroupError, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Error.ERR_MSG_REMOVE_GROUP_ERROR, groupId));

                throw;
            }
        }

        /// <summary>
        /// The regular path: the account is created first and then registered in access control as
        /// an editable regular user with no roles and no groups. Unlike the privileged path, it
        /// runs no validator and writes no event-log entry.
        /// </summary>
        private IUserIdentity CreateUserCommand(UserCreationContext creationContext, ICommandContext commandContext)
        {
            _logger.Info($"User creation begins. [User: {creationContext.Username}, Origin: {creationContext.OriginSystem}, FullName: {creationContext.FullName}, Email: {creationContext.Email}]");

            var userIdentity = _userAccountController.CreateUser(creationContext);


            _logger.Info($"Register created user in access control. [Username: {userIdentity.Name}, Id: {userIdentity.Id}]");
            _accessControlManager.RegisterEditableRegularUser(userIdentity.Name, userIdentity.OriginSystem, Enumerable.Empty<DtoRoleType>(),
                Enumerable.Empty<string>());

            _logger.Info($"User creation successfully. [Username: {userIdentity.Name}, Id: {userIdentity.Id}]");

            return userIdentity;
        }

        private IUserIdentity CreatePrivilegedUserCommand(PrivilegedUserCreationContext creationContext, ICommandContext commandContext)
        {
            var accountCreationContext = creationContext.AccountCreationContext;

            // A missing account context is rejected before any logging, validation or event-log
            // entry.
            if (accountCreationContext == null)
            {
                throw new InvalidOperationException("UserCreationContext is null");
            }

            _logger.Info($"User creation begins. [User: {accountCreationContext.Username}, Origin: {accountCreationContext.OriginSystem}, FullName: {accountCreationContext.FullName}, Email: {accountCreationContext.Email}]");

            try
            {
                // Validation precedes account creation, so a rejected request creates nothing and
                // only writes the CreateUserError entry.
                _actionValidator.ValidateUserCreating(creationContext);

                var userIdentity = _userAccountController.CreateUser(accountCreationContext);
                // The CreateUser entry is written as soon as the account exists, before its access
                // is set.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.CreateUser, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Info.CREATE_PRIVILEGED_USER, userIdentity.Name));

                _logger.Info($"Register created user in access control. [Username: {userIdentity.Name}, Id: {userIdentity.Id}]");
                // Registers the new account as an editable regular user, then applies the
                // requested groups and roles.
                SetUserAccess(userIdentity, creationContext.GroupsToInclude, creationContext.RolesToInclude);

                _logger.Info($"User creation successfully. [Username: {userIdentity.Name}, Id: {userIdentity.Id}]");

                return userIdentity;
            }
            catch (Exception)
            {
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.CreateUserError, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Error.ERR_MSG_CREATE_USER_ERROR, accountCreationContext.Username));
                throw;
            }
        }

        private Task RemoveUsersCommandAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext context)
        {
            foreach (var user in users)
            {
                // A false result from RemoveUser stops the loop with an exception naming that
                // user. Users removed before it stay removed.
                if (!RemoveUser(user, context))
                {
                    throw new Exception($"{string.Format(Error.ERR_MSG_USER_REMOVING_ERROR, user.Name)}");
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Steps run in a fixed order: validate, drop the access-control record, disable SSH if it
        /// is enabled, then remove the account. A failing step throws before the later ones run.
        /// </summary>
        private async Task<bool> RemoveUserCommandAsync(IUserIdentity user, ICommandContext commandContext)
        {
            _logger.Info($"Remove user '{user.Name}' from origin {user.OriginSystem}. [User Id: {user.Id}]");

            try
            {
                await _actionValidator.ValidateUserRemovingAsync(user);

                _accessControlManager.UnregisterUser(user);

                if (await UserHasSshAccess(user))
                {
                    await DisableSshAccessAsync(user);
                }

                // The account controller's boolean is the method's result. False writes no
                // RemoveUser entry and no error entry.
                var isUserRemoved = _userAccountController.RemoveUser(user);

                if (isUserRemoved)
                {
                    Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.RemoveUser, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                        (Info.REMOVE_USER, user.Name));
                }

                _logger.Info($"User removing successfully: {isUserRemoved}");

                return isUserRemoved;
            }
            catch (Exception)
            {
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.RemoveUserError, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Error.ERR_MSG_REMOVE_USER_ERROR, user.Name));

                throw;
            }
        }

        private void EditUserCommand(UserEditContext editContext, ICommandContext commandContext)
        {
            // The identity may be null here, so the log lines use null-conditional access.
            // EditUser runs regardless.
            _logger.Info($"User editing begins. [Current name: {editContext.UserIdentity?.Name}, Origin: {editContext.UserIdentity?.OriginSystem}, Id:{editContext.UserIdentity?.Id}]");

            _userAccountController.EditUser(editContext);
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditUser, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Info.EDIT_USER, editContext.UserIdentity?.Name));

            _logger.Info($"User editing completed. [Old name: {editContext.UserIdentity?.Name}, Origin: {editContext.UserIdentity?.OriginSystem}, Id:{editContext.UserIdentity?.Id}]");
        }

        private async Task EditPrivilegedUserCommandAsync(PrivilegedUserEditContext editContext, ICommandContext commandContext)
        {
            _logger.Info($"Privileged user editing begins. [Current name: {editContext.UserIdentity?.Name}, Origin: {editContext.UserIdentity?.OriginSystem}, Id:{editContext.UserIdentity?.Id}]");
            // Access is changed before the account edit. If the role change throws, the account
            // edit is never attempted.
            if (NeedChangeAccess(editContext))
            {
                await ChangeUserRolesCommandAsync(editContext, commandContext);
            }
            else
            {
                _logger.Info($"Access rights are not configured. [Old name: {editContext.UserIdentity?.Name}, Origin: {editContext.UserIdentity?.OriginSystem}, Id:{editContext.UserIdentity?.Id}]");
            }

            // Runs whether or not access was changed, so a plain profile edit also goes through
            // the privileged path.
            _userAccountController.EditUser(editContext);
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditUser, commandContext.Metadata, Common.DTO.Events.ELogEventSeverity.Information, string.Format
                    (Info.EDIT_USER, editContext.UserIdentity?.Name));

            _logger.Info($"Privileged user editing completed. [Old name: {editContext.UserIdentity?.Name}, Origin: {editContext.UserIdentity?.OriginSystem}, Id:{editContext.UserIdentity?.Id}]");
        }

        /// <summary>
        /// Null-safe check: each list counts only when it is non-null and non-empty. For example,
        /// RolesToInclude = null and GroupsToExclude = ["g1"] gives true, while all four null or
        /// empty gives false.
        /// </summary>
        private bool NeedChangeAccess(PrivilegedUserEditContext editContext)
        {
            return (editContext.RolesToInclude?.Any() ?? false)
                   || (editContext.RolesToExclude?.Any() ?? false)
                   || (editContext.GroupsToInclude?.Any() ?? false)
                   || (editContext.GroupsToExclude?.Any() ?? false);

        }

        /// <summary>
        /// Called from the constructor without the lock. Each account that the access-control
        /// manager does not list is registered as editable, with no roles, groups or modifiers.
        /// </summary>
        private void RegisterAllAvailableUsers()
        {
            _logger.Info("Register all available users.");

            var registeredUsers = _accessControlManager.GetUsers().ToList();

            // Except uses UserIdentityIEqualityComparer to match accounts against registered users
            // and, as a set operation, also drops duplicate accounts.
            var notRegisteredUsers = _userAccountController.GetUsers().Except(registeredUsers, new UserIdentityIEqualityComparer()).ToList();

            foreach (var notRegisteredUser in notRegisteredUsers)
            {
                _logger.Info($"Register new user access. [Username: {notRegisteredUser.Name}, Origin: {notRegisteredUser.OriginSystem} UserId: {notRegisteredUser.Id}]");
                _logger.Info($"Register user '{notRegisteredUser.Name}' without permissions. [Id: {notRegisteredUser.Id}, Origin: {notRegisteredUser.OriginSystem}]");

                RegisterEditableUserCommand(
                    notRegisteredUser.Name,
                    notRegisteredUser.OriginSystem,
                    System.Linq.Enumerable.Empty<DtoRoleType>(),
                    System.Linq.Enumerable.Empty<string>());
            }

            _logger.Info("Register all available users completed.");
        }

        private void OnVCenterUserAdded(UserAddedEventArgs userAddedArgs)
        {
            // The origin test ignores case, so "vCenter" and "VCENTER" both qualify. A null user
            // or origin is skipped.
            if (userAddedArgs.User?.OriginSystem?.Equals("vCenter", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                RegisterDefaultVCenterUserPermissions(userAddedArgs.User);
            }
        }

        private void RegisterDefaultVCenterUserPermissions(IUserIdentity user)
        {
            // Takes the write lock because this runs from the account controller's event, outside
            // any public method of this class.
            _syncLocker.ExecuteInWriteLock(() => RegisterDefaultVCenterUserPermissionsCommand(user));
        }

        private void RegisterDefaultVCenterUserPermissionsCommand(IUserIdentity user)
        {
            _logger.Info($"Register default vCenter user permissions for user '{user.Name}. Id: {user.Id}.'");

            // vCenter users receive ConsoleUser as non-editable, with NoChangesAllowed.
            RegisterUserOrUpdate(user, new[] { DtoRoleType.ConsoleUser }, false, AccessModifiersType.NoChangesAllowed);

            _logger.Info($"Register default vCenter user permissions for user '{user.Name} si completed.");
        }

        private bool IsUserRegistered(IUserIdentity user)
        {
            // Registration is matched by user Id alone, not by name or origin.
            return _accessControlManager.GetUsers().Any(p => p.Id == user.Id);
        }

        private void RegisterUserOrUpdate(IUserIdentity user, IEnumerable<DtoRoleType> roles, bool isEditable, AccessModifiersType modifiersType)
        {
            // A registered user is passed to ChangeVCenterUserProperties, which only alters
            // vCenter-origin users. An unregistered user is registered with the given roles, no
            // groups and the given editability and modifiers.
            if (IsUserRegistered(user))
            {
                _logger.Info($"User {user.Name} is already registered.");
                _syncLocker.ExecuteInWriteLock(() => ChangeVCenterUserProperties(user, roles, isEditable, modifiersType));
            }
            else
            {
                // The nested write lock is legal because the lock supports recursion. Callers
                // reach this point already holding it.
                _syncLocker.ExecuteInWriteLock(() => RegisterUserCommand(user.Name, user.OriginSystem, roles, Enumerable.Empty<string>(), isEditable, modifiersType));
            }
        }

        private void ChangeVCenterUserProperties(IUserIdentity user, IEnumerable<DtoRoleType> roleNames, bool isEditable, AccessModifiersType modifiersType)
        {
            _logger.Info($"Attempting to change VCenter user access rules. [User: {user.Name}, Roles: {string.Join(", ", roleNames)}, ModifiersType: {modifiersType}]");

            // Users of any other origin keep their existing access rules.
            if (user.OriginSystem != "vCenter")
            {
                _logger.Info($"Skip updating of VCenter user access rules. [User: {user.Name}, Roles: {string.Join(", ", roleNames)}, ModifiersType: {modifiersType}]");
                return;
            }

            // For example, a registered vCenter user with other roles is reset to the given roles,
            // editability and modifiers. From RegisterDefaultVCenterUserPermissionsCommand that
            // means ConsoleUser, non-editable and NoChangesAllowed.
            _accessControlManager.UpdateUserProperties(user, roleNames, isEditable, modifiersType);

            _logger.Info($"Updatibng of VCenetr user access rules is completed. [User: {user.Name}, Roles: {string.Join(", ", roleNames)}, ModifiersType: {modifiersType}]");
        }

        private void SetUserAccess(IUserIdentity user, IEnumerable<string> groupsToInclude,
            IEnumerable<RoleType> rolesToInclude)
        {
            // Registration comes first so that ChangeUserRoles below has a record to modify.
            _accessControlManager.RegisterEditableRegularUser(user.Name, user.OriginSystem, Enumerable.Empty<DtoRoleType>(), Enumerable.Empty<string>());
            _accessControlManager.ChangeUserRoles(new UserAccessEditContext(user, groupsToInclude, rolesToInclude));
        }

        private async Task<UserAccessData> GetUserAccessDataAsync(User user)
        {
            // Single-user path: asks the SSH configurator about this user's name alone.
            var hasSshAccess = await UserHasSshAccess(user);

            return GetUserAccessData(user, hasSshAccess);
        }

        private UserAccessData GetUserAccessData(User user, HashSet<string> sshAllowedUserNames)
        {
            // Bulk path: membership uses the set's own comparer, so name matching follows however
            // the SSH configurator built the set.
            var hasSshAccess = sshAllowedUserNames.Contains(user.Name);

            return GetUserAccessData(user, hasSshAccess);
        }

        private UserAccessData GetUserAccessData(User user, bool hasSshAccess)
        {
            try
            {
                // Combines the stored access record with the user's groups and the SSH flag.
                var accessData = _accessControlManager.GetUser(user);

                var roles = accessData.RolesLinkedToUser;
                var groups = _accessControlManager.GetUserGroups(user);

                return new UserAccessData(user, roles, groups, accessData.IsEditable, accessData.AccessModifiersType, hasSshAccess);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException while reading the record yields a default entry: no
                // roles, no groups, editable, no modifiers, with the SSH flag kept.
                return new UserAccessData(user, Enumerable.Empty<AccessRole>(), Enumerable.Empty<IAccessGroup>(), true, AccessModifiersType.None, hasSshAccess);
            }
        }

        private async Task<HashSet<string>> GetSshAllowedUsersNamesAsync()
        {
            return await _sshConfigurator.GetSshAccessAllowedUsersAsync();
        }

        private bool IsVCenterUser(IUserIdentity user)
        {
            // Exact, case-sensitive comparison. It is used to hide vCenter accounts from local
            // listings.
            return user.OriginSystem == "vCenter";
        }

        private async Task<IEnumerable<UserAccessData>> GetUsersAccessDataCommandAsync()
        {
            var userNamesWithSshAccess = await GetSshAllowedUsersNamesAsync();

            // The user list is fixed now, but the per-user access lookups run lazily when the
            // caller enumerates, after this method has returned.
            return GetUsersCommand().Select(user => GetUserAccessData(user, userNamesWithSshAccess));
        }

        private Task<bool> UserHasSshAccess(IUserIdentity user)
        {
            return _sshConfigurator.HasSshAccessAsync(user.Name);
        }

        private Task DisableSshAccessAsync(IUserIdentity user)
        {
            return _sshConfigurator.DisableSshAccessAsync(user);
        }

        private DtoUserNodeIdentity MapToUserNodeIdentity(IUserIdentity user)
        {
            // Stamps this node's Id on the identity, so callers can route later requests back to
            // this node.
            return new DtoUserNodeIdentity
            {
                Id = user.Id,
                Name = user.Name,
                NodeId = NodeId,
                OriginSystem = user.OriginSystem
            };
        }

        private IEnumerable<DtoUserNode> FillNodeData(IEnumerable<DtoUserNode> users)
        {
            // Mutates the DTOs in place while yielding them. Enumerating twice sets the same
            // values again, and nothing is set if the result is never enumerated.
            foreach (var user in users)
            {
                user.NodeId = NodeId;
                user.NodeName = _localAppliance.HostName;

                yield return user;
            }
        }

        private IEnumerable<DtoUserAccessData> FillNodeData(IEnumerable<DtoUserAccessData> usersAccessData)
        {
            foreach (var userAccess in usersAccessData)
            {
                yield return FillNodeData(userAccess);
            }
        }

        private DtoUserAccessData FillNodeData(DtoUserAccessData userAccess)
        {
            // The DTO's User must be non-null, since its node fields are assigned directly.
            userAccess.User.NodeId = NodeId;
            userAccess.User.NodeName = _localAppliance.HostName;
            return userAccess;
        }

        private void RaiseUserAddedEvent(UserAddedEventArgs userAddedArgs)
        {
            // Null-conditional: with no subscribers the collaborator's event is dropped silently.
            // The three raisers below follow the same rule.
            UserAdded?.Invoke(userAddedArgs);
        }

        private void RaiseUserChangedEvent(UserChangedArgs<IUserIdentity> eventArgs)
        {
            UserChanged?.Invoke(eventArgs);
        }

        private void RaisePermissionsChangedEvent(PermissionsChangeEventArgs eventArgs)
        {
            PermissionsChanged?.Invoke(eventArgs);
        }

        private void RaiseUserRemoveEvent(UserRemovedEventArgs eventArgs)
        {
            UserRemoved?.Invoke(eventArgs);
        }
    }
}
