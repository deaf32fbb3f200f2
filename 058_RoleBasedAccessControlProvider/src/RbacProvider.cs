/*
 * Keeps all registered users and groups in one in-memory state object, which is loaded once from a
 * persist-storage container and written back whole after each change. Mutations run under one lock
 * through ChangeUser or ChangeGroupMembers, which capture the affected users' permissions before
 * and after and raise PermissionsChanged once the lock is released. Roles come from the fixed
 * table in AccessRole.Defined, and a user's permissions are those of its own roles plus its
 * groups' roles. Authorization looks up the registered rule of a command and requires the needed
 * access mode on every resource the rule names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using Newtonsoft.Json;
using LanroLia.Core.Common.Authorization.DTO;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.Models;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using RoleBasedAccessControlProvider.Persistence.EntityFramework;
using UserManagement.DTO;

namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// Keeps the registered users and the groups in the persist storage, and authorizes commands by
    /// the permissions of the roles a user holds directly or through its groups.
    /// </summary>
    internal class RbacProvider : IRBACProvider
    {
        /// <summary>
        /// Guards _state and every read or write of it; the access rules use their own lock, so
        /// registering or checking rules never waits on user changes.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Matched to users by origin system regardless of case: one supplies the user data
        /// provider at registration and validates edits and removals of that system's users.
        /// </summary>
        private readonly IReadOnlyCollection<IAccountPermissionsConfigurator> _configurators;
        private readonly IPersistStorage _storage;
        /// <summary>
        /// May be null; group edits and removals then run unvalidated, since each call goes through
        /// the null-conditional operator.
        /// </summary>
        private readonly IActionValidator _groupActionValidator;
        /// <summary>
        /// One rule per resource owner and command name; registering the same pair again replaces
        /// the earlier description.
        /// </summary>
        private readonly Dictionary<(string Owner, string Command), DtoCommandResourceDescription> _accessRules = new();
        private readonly RbacState _state;

        public event Action<PermissionsChangeEventArgs> PermissionsChanged;

        public RbacProvider(IReadOnlyCollection<IAccountPermissionsConfigurator> configurators, IPersistStorage storage,
            IActionValidator groupActionValidator)
        {
            // With no configurators, every registration throws in GetConfigurator and user actions
            // skip validation.
            _configurators = configurators ?? Array.Empty<IAccountPermissionsConfigurator>();
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _groupActionValidator = groupActionValidator;
            var container = _storage.LoadObject<DtoVSADataContainer>(RbacState.ContainerUid);
            // A null container, a container without data, or data that deserializes to null all
            // start from an empty state.
            _state = (container?.Data == null ? null : JsonConvert.DeserializeObject<RbacState>(container.Data)) ?? new RbacState();
        }

        private void Save()
        {
            // Rewrites the whole state as one JSON container under the fixed uid; callers invoke
            // it inside _sync after their change, so storage matches memory.
            _storage.SaveObject(new DtoVSADataContainer(RbacState.ContainerUid, JsonConvert.SerializeObject(_state)));
        }

        #region Users

        public void RegisterUser(string userName, string originSystem, IEnumerable<RoleType> roles, IEnumerable<string> groupsIds,
            bool isEditable, AccessModifiersType modifiersType)
        {
            // The identity comes from the account system, so its id and name are stored rather
            // than the name passed in; an unknown user throws before anything changes.
            var identity = GetConfigurator(originSystem).UserDataProvider.GetUserIdentityByName(userName)
                ?? throw new ArgumentException($"User '{userName}' not found. [Origin: {originSystem}]");
            ChangeUser(identity, () =>
            {
                // Registering an already registered user overwrites its roles, groups and flags
                // instead of adding a second record.
                var record = FindUserRecord(identity);
                var isNew = record == null;
                record ??= new DtoRbacUser { Uid = Guid.NewGuid().ToString(), UserId = identity.Id };
                record.Name = identity.Name;
                record.OriginSystem = identity.OriginSystem;
                // Duplicates are dropped, so ConsoleUser passed twice is stored once; null means
                // no direct roles.
                record.Roles = (roles ?? Enumerable.Empty<RoleType>()).Distinct().ToList();
                // CheckGroups throws ArgumentException on the first unknown group id; a new record
                // is added to the state only after this point, so such a user is not stored.
                record.GroupIds = CheckGroups(groupsIds ?? Enumerable.Empty<string>()).ToList();
                record.IsEditable = isEditable;
                record.ModifiersType = modifiersType;
                if (isNew)
                    _state.Users.Add(record);
                Save();
            });
        }

        public void UpdateUserProperties(IUserIdentity user, IEnumerable<RoleType> roles, bool isEditable, AccessModifiersType modifiersType)
        {
            ChangeUser(user, () =>
            {
                // Only roles and flags change here; group memberships stay, and no configurator
                // validation runs.
                var record = GetUserRecord(user);
                record.Roles = (roles ?? Enumerable.Empty<RoleType>()).Distinct().ToList();
                record.IsEditable = isEditable;
                record.ModifiersType = modifiersType;
                Save();
            });
        }

        public void UnregisterUser(IUserIdentity user)
        {
            ChangeUser(user, () =>
            {
                var record = GetUserRecord(user);
                // The configurator may throw to refuse the removal, in which case the record stays
                // and nothing is saved.
                ValidateUserAction(record, MemberActionType.Remove);
                _state.Users.Remove(record);
                Save();
            });
        }

        public void ChangeUserRoles(IUserAccessEditContext editContext)
        {
            ChangeUser(editContext.User, () =>
            {
                var record = GetUserRecord(editContext.User);
                ValidateUserAction(record, MemberActionType.Edit);
                // Groups are checked and combined before any field of the record is assigned, so
                // an unknown group throws with the record untouched. With groups {g1}, include
                // {g2} and exclude {g2}, the result stays {g1}.
                var groupIds = Change(record.GroupIds, CheckGroups(editContext.GroupsToInclude ?? Enumerable.Empty<string>()),
                    editContext.GroupsToExclude);
                record.Roles = Change(record.Roles, editContext.RolesToInclude, editContext.RolesToExclude);
                record.GroupIds = groupIds;
                Save();
            });
        }

        public IEnumerable<User> GetUsers()
        {
            lock (_sync)
            {
                // Groups are converted once and shared by every user built in this call; the list
                // is materialized before the lock is left.
                var groups = LoadGroups();
                return _state.Users.Select(r => ToUser(r, groups)).ToList();
            }
        }

        public User GetUser(IUserIdentity user)
        {
            lock (_sync)
            {
                // An unregistered user gives a null record, read here: callers catch the
                // NullReferenceException.
                return ToUser(FindUserRecord(user), LoadGroups());
            }
        }

        /// <summary>
        /// Both read through GetUser and behave the same way for an unregistered user.
        /// </summary>
        public IEnumerable<IAccessGroup> GetUserGroups(IUserIdentity user) => GetUser(user).Groups;

        public IEnumerable<AccessRole> GetUserRolesLinkedToUser(IUserIdentity user) => GetUser(user).RolesLinkedToUser;

        #endregion

        #region Groups

        /// <summary>
        /// Raises no PermissionsChanged, because a new group has no members yet.
        /// </summary>
        public IAccessGroup CreateGroup(string name, string description, IEnumerable<RoleType> roles, bool isEditable)
        {
            lock (_sync)
            {
                if (string.IsNullOrWhiteSpace(name))
                    throw new ArgumentException("The group name cannot be empty.");
                // Names are unique regardless of case: "Admins" is refused while "admins" exists.
                if (LoadGroups().Values.Any(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new ArgumentException($"The group '{name}' already exists.");
                var record = new DtoRbacGroup
                {
                    Uid = Guid.NewGuid().ToString(),
                    Name = name,
                    Description = description,
                    Roles = (roles ?? Enumerable.Empty<RoleType>()).Distinct().ToList(),
                    IsEditable = isEditable
                };
                _state.Groups.Add(record);
                Save();
                return ToGroup(record);
            }
        }

        public void EditGroup(string groupId, string name, string description, IEnumerable<RoleType> rolesToInclude,
            IEnumerable<RoleType> rolesToExclude)
        {
            ChangeGroupMembers(groupId, () =>
            {
                var record = GetGroupRecord(groupId);
                // The validator may throw to refuse the edit before any field is changed.
                _groupActionValidator?.ValidateUserEditing(ToMemberRole(record));
                // A null or empty name keeps the current one; a null description keeps it, while
                // an empty description replaces it.
                if (!string.IsNullOrEmpty(name))
                    record.Name = name;
                if (description != null)
                    record.Description = description;
                record.Roles = Change(record.Roles, rolesToInclude, rolesToExclude);
                Save();
            });
        }

        public void RemoveGroup(string groupId)
        {
            ChangeGroupMembers(groupId, () =>
            {
                var record = GetGroupRecord(groupId);
                _groupActionValidator?.ValidateUserRemoving(ToMemberRole(record));
                // Memberships are dropped from every user before the group itself, so no stored
                // user keeps the removed id.
                foreach (var user in _state.Users.Where(u => u.GroupIds.Contains(groupId)))
                    user.GroupIds.Remove(groupId);
                _state.Groups.Remove(record);
                Save();
            });
        }

        public IEnumerable<IAccessGroup> GetGroups()
        {
            lock (_sync)
            {
                return LoadGroups().Values.ToList();
            }
        }

        #endregion

        #region Roles and permissions

        public IEnumerable<AccessRole> GetRoles() => AccessRole.Defined.Values.ToList();

        /// <summary>
        /// Not deduplicated: AnyResource appears once with read and write, and once with read only.
        /// </summary>
        public IEnumerable<Permissions> GetPermissions() => AccessRole.Defined.Values.SelectMany(r => r.Permissions).ToList();

        public void RegisterResourceAccessRules(DtoCommandResourceDescription commandDescription)
        {
            lock (_accessRules)
            {
                _accessRules[(commandDescription.RecourceOwnerId, commandDescription.CommandName)] = commandDescription;
            }
        }

        public void RegisterResourceAccessRules(IEnumerable<DtoCommandResourceDescription> commandsDescriptions)
        {
            foreach (var description in commandsDescriptions)
                RegisterResourceAccessRules(description);
        }

        public bool Authorize(IUserIdentity userIdentity, ResourceIdentity resourceIdentity)
        {
            User user;
            lock (_sync)
            {
                var record = FindUserRecord(userIdentity);
                // An unregistered user is refused with false rather than an exception.
                if (record == null)
                    return false;
                user = ToUser(record, LoadGroups());
            }
            // The user snapshot is built under the lock, and the rule check runs after the lock is
            // released.
            return Authorize(user.Permissions, resourceIdentity);
        }

        public bool Authorize(string userRole, ResourceIdentity resourceIdentity)
        {
            // Enum.TryParse ignores case and also accepts numbers: "consoleuser" and "1" both give
            // ConsoleUser, while "7" parses but has no entry in Defined, so the result is false.
            return Enum.TryParse(userRole, true, out RoleType role) && AccessRole.Defined.TryGetValue(role, out var accessRole)
                && Authorize(accessRole.Permissions, resourceIdentity);
        }

        public string GetUserRole(IUserIdentity user)
        {
            lock (_sync)
            {
                var record = FindUserRecord(user);
                // Gives the first role in AllRoles order, with own roles before group roles. A
                // user holding ConsoleUser directly and GlobalAdministrator through a group gets
                // "ConsoleUser". Gives null for an unregistered user or one without roles.
                return record == null ? null : ToUser(record, LoadGroups()).AllRoles.Select(r => r.Role.ToString()).FirstOrDefault();
            }
        }

        /// <summary>
        /// A command registered with its resources may run when the permissions give the mode it needs
        /// (write for a command that changes state, read otherwise) on each of its resources; a
        /// command nobody registered may not run.
        /// </summary>
        private bool Authorize(IEnumerable<Permissions> permissions, ResourceIdentity resourceIdentity)
        {
            DtoCommandResourceDescription rule;
            lock (_accessRules)
            {
                if (!_accessRules.TryGetValue((resourceIdentity.ResourceOwnerId, resourceIdentity.CommandName), out rule))
                    return false;
            }
            var mode = rule.RequestModifyMode ? AccessType.Write : AccessType.Read;
            // A named resource narrows the check to that resource alone; otherwise every resource
            // of the rule is checked, and a rule without resources gives an empty list.
            var resources = string.IsNullOrEmpty(resourceIdentity.ResourceName)
                ? rule.ResourceNames ?? Array.Empty<string>()
                : new[] { resourceIdentity.ResourceName };
            var list = permissions.ToList();
            // With no permissions the answer is false even for an empty resource list; with at
            // least one permission and no resources, All over the empty list gives true.
            if (!list.Any())
                return false;
            // For a write rule over "storage" and "pools", CylenoService's single permission
            // (storage, read and write) fails on "pools", while GlobalAdministrator's AnyResource
            // entry covers both. The wildcard is compared exactly; resource names are compared
            // regardless of case.
            return resources.All(resource => list.Any(p =>
                (p.ResourceName == Permissions.AnyResource || string.Equals(p.ResourceName, resource, StringComparison.OrdinalIgnoreCase))
                && p.AccessModes.Contains(mode)));
        }

        #endregion

        #region Helpers

        private IAccountPermissionsConfigurator GetConfigurator(string originSystem)
        {
            return _configurators.FirstOrDefault(c => string.Equals(c.OriginSystem, originSystem, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"Unknown account system '{originSystem}'.");
        }

        private void ValidateUserAction(DtoRbacUser record, MemberActionType action)
        {
            // A user whose origin has no configurator is not validated at all.
            var configurator = _configurators.FirstOrDefault(c =>
                string.Equals(c.OriginSystem, record.OriginSystem, StringComparison.OrdinalIgnoreCase));
            configurator?.ValidateAction(new DtoMemberRole
            {
                InternalMemberId = record.UserId,
                MemberName = record.Name,
                OriginSystem = record.OriginSystem,
                MemberType = MemberType.Local,
                IsEditable = record.IsEditable,
                ModifiersType = record.ModifiersType,
                Roles = record.Roles
            }, action);
        }

        /// <summary>
        /// Groups reach the group validator as members of type VsaGroup, with the group uid as
        /// member id and no origin system.
        /// </summary>
        private static DtoMemberRole ToMemberRole(DtoRbacGroup record) => new DtoMemberRole
        {
            InternalMemberId = record.Uid,
            MemberName = record.Name,
            MemberType = MemberType.VsaGroup,
            IsEditable = record.IsEditable,
            Roles = record.Roles
        };

        private static List<T> Change<T>(IEnumerable<T> current, IEnumerable<T> include, IEnumerable<T> exclude)
        {
            // Union keeps the current order and drops duplicates, then Except removes excluded
            // items. With current {A, B}, include {B, C} and exclude {A}, the result is {B, C}; an
            // item both included and excluded ends up absent.
            return current.Union(include ?? Enumerable.Empty<T>()).Except(exclude ?? Enumerable.Empty<T>()).ToList();
        }

        /// <summary>
        /// Lazy iterator: the group table is loaded and ids are checked only when the result is
        /// enumerated, so callers materialize it before relying on the check.
        /// </summary>
        private IEnumerable<string> CheckGroups(IEnumerable<string> groupsIds)
        {
            var groups = LoadGroups();
            foreach (var id in groupsIds)
            {
                if (!groups.ContainsKey(id))
                    throw new ArgumentException($"Group '{id}' not found.");
                yield return id;
            }
        }

        private DtoRbacUser FindUserRecord(IUserIdentity user)
        {
            var records = _state.Users;
            // Matches by account id first, skipping a null or empty id so it never matches records
            // without one. Otherwise it falls back to the name, compared exactly, plus the origin
            // system, compared regardless of case.
            return records.FirstOrDefault(r => r.UserId == user.Id && !string.IsNullOrEmpty(user.Id))
                ?? records.FirstOrDefault(r => r.Name == user.Name
                    && string.Equals(r.OriginSystem, user.OriginSystem, StringComparison.OrdinalIgnoreCase));
        }

        private DtoRbacUser GetUserRecord(IUserIdentity user)
        {
            return FindUserRecord(user) ?? throw new ArgumentException($"User '{user.Name}' is not registered. [Id: {user.Id}]");
        }

        private DtoRbacGroup GetGroupRecord(string groupId)
        {
            return _state.Groups.FirstOrDefault(g => g.Uid == groupId) ?? throw new ArgumentException($"Group '{groupId}' not found.");
        }

        private Dictionary<string, IAccessGroup> LoadGroups()
        {
            // Rebuilt from the state on every call and keyed by group uid.
            return _state.Groups.ToDictionary(g => g.Uid, g => (IAccessGroup)ToGroup(g));
        }

        /// <summary>
        /// Roles are looked up through the Defined indexer, which throws KeyNotFoundException for a
        /// role that has no entry.
        /// </summary>
        private static AccessGroup ToGroup(DtoRbacGroup record) => new AccessGroup
        {
            Id = record.Uid,
            Name = record.Name,
            Description = record.Description,
            IsEditable = record.IsEditable,
            Roles = record.Roles.Select(r => AccessRole.Defined[r]).ToList()
        };

        /// <summary>
        /// Group ids missing from the given table are skipped instead of failing.
        /// </summary>
        private static User ToUser(DtoRbacUser record, Dictionary<string, IAccessGroup> groups) => new User
        {
            Id = record.UserId,
            Name = record.Name,
            OriginSystem = record.OriginSystem,
            IsEditable = record.IsEditable,
            AccessModifiersType = record.ModifiersType,
            RolesLinkedToUser = record.Roles.Select(r => AccessRole.Defined[r]).ToList(),
            Groups = record.GroupIds.Where(groups.ContainsKey).Select(id => groups[id]).ToList()
        };

        private IEnumerable<Permissions> PermissionsOf(IUserIdentity user)
        {
            var record = FindUserRecord(user);
            // An unregistered user has no permissions, which gives the empty "before" of a first
            // registration and the empty "after" of a removal.
            return record == null ? Enumerable.Empty<Permissions>() : ToUser(record, LoadGroups()).Permissions;
        }

        /// <summary>
        /// Makes a change of one user and raises PermissionsChanged with its permissions before and after.
        /// </summary>
        private void ChangeUser(IUserIdentity user, Action change)
        {
            IEnumerable<Permissions> before, after;
            // The before snapshot, the change and the after snapshot share one lock, so no other
            // change slips between them. The event is raised after release, so handlers run
            // outside _sync. If the change throws, no event is raised.
            lock (_sync)
            {
                before = PermissionsOf(user);
                change();
                after = PermissionsOf(user);
            }
            PermissionsChanged?.Invoke(new PermissionsChangeEventArgs(user, before, after));
        }

        /// <summary>
        /// Makes a change of a group and raises PermissionsChanged for each of its members.
        /// </summary>
        private void ChangeGroupMembers(string groupId, Action change)
        {
            var events = new List<PermissionsChangeEventArgs>();
            lock (_sync)
            {
                // Members are collected before the change, so users whose permissions it alters
                // still get an event. The identities carry the record uid and account id.
                var members = _state.Users.Where(u => u.GroupIds.Contains(groupId))
                    .Select(u => (IUserIdentity)new UserIdentity(u.Uid, u.UserId, u.Name, u.OriginSystem)).ToList();
                // Keys are the identity objects themselves, so the lookup below uses the same
                // instances taken here.
                var before = members.ToDictionary(m => m, PermissionsOf);
                change();
                events.AddRange(members.Select(m => new PermissionsChangeEventArgs(m, before[m], PermissionsOf(m))));
            }
            // One event per member, raised after the lock is released; a group without members
            // raises none.
            foreach (var args in events)
                PermissionsChanged?.Invoke(args);
        }

        #endregion
    }
}
