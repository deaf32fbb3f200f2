/*
 * Builds an RBAC provider from RbacProviderFactory with one configurator for Linux accounts, a
 * SQLite file through EF and two registered commands. It then checks authorization by roles and
 * group roles, the validators' refusals, and persistence. Each call to CreateProvider opens the
 * same database file, so a provider created later sees the users and groups an earlier one saved,
 * which the last test relies on. The file name carries a new Guid per test instance, and the file
 * is deleted on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage.EF;
using LanroLia.Core.Common.Authorization.DTO;
using Microsoft.EntityFrameworkCore;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;
using RoleBasedAccessControlProvider.Helpers;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using Xunit;

namespace VsaPlugin.Tests
{
    /// <summary>
    /// The access control of the VSA plugin's users (RBAC provider) over the platform's kind of
    /// persist storage: SQLite through EF, data kept in data containers.
    /// </summary>
    public class RbacTests : IDisposable
    {
        private const string Owner = "A1C21C60-1D40-4482-BB6D-6C3F9E831AC1";
        private readonly string _dbFile = Path.Combine(Path.GetTempPath(), $"rbac-{Guid.NewGuid()}.db");

        /// <summary>
        /// Maps only DtoVSADataContainer, keyed by Uid, to the SQLite database named by the
        /// connection string.
        /// </summary>
        private class Context : DbContext
        {
            private readonly string _connectionString;
            public Context(string connectionString) => _connectionString = connectionString;
            protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite(_connectionString);
            protected override void OnModelCreating(ModelBuilder modelBuilder) => modelBuilder.Entity<DtoVSADataContainer>().HasKey(d => d.Uid);
        }

        private class Store : TransactionalStorageEF<Context>
        {
            public Store(string connectionString) : base(connectionString)
            {
                // EnsureCreated makes the schema on first use of the file and leaves an existing
                // one alone, so later providers keep the data.
                using var context = CreateDbContext();
                context.Database.EnsureCreated();
            }

            protected override Context CreateDbContext() => new Context(ConnectionString);
        }

        /// <summary>
        /// Linux users of the run; a user that is not editable may not be edited or removed.
        /// </summary>
        private class LinuxAccounts : IUserDataProvider, IAccountPermissionsProvider
        {
            public string OriginSystem => "linux";
            public string ProviderOrigin => "Linux";
            public IEnumerable<MemberInfo> GetUsersPermissions() => Enumerable.Empty<MemberInfo>();
            /// <summary>
            /// Any name gets an identity of the same shape User builds: "uid-" plus the name, with
            /// origin "linux".
            /// </summary>
            public UserIdentity GetUserIdentityByName(string name) => new UserIdentity(string.Empty, "uid-" + name, name, "linux");

            /// <summary>
            /// A member registered as not editable makes this throw InvalidOperationException,
            /// which the third test expects.
            /// </summary>
            public void ValidateAction(DtoMemberRole memberRole, MemberActionType action)
            {
                if (!memberRole.IsEditable)
                    throw new InvalidOperationException($"The user '{memberRole.MemberName}' cannot be changed.");
            }
        }

        private IRBACProvider CreateProvider()
        {
            var accounts = new LinuxAccounts();
            // Only one configurator is given, for the Linux accounts, so that is the only origin
            // users can be registered with.
            var provider = new RbacProviderFactory(null, new IAccountPermissionsConfigurator[] { new Configurator(accounts) },
                new Store($"Data Source={_dbFile}"), new GroupActionValidator()).Create();
            // CreatePools is registered as modifying and GetStoragePools as reading, both on the
            // "storage" resource; the roles below are checked against these two only.
            provider.RegisterResourceAccessRules(new[]
            {
                new DtoCommandResourceDescription { RecourceOwnerId = Owner, CommandName = "CreatePools", ResourceNames = new[] { "storage" }, RequestModifyMode = true },
                new DtoCommandResourceDescription { RecourceOwnerId = Owner, CommandName = "GetStoragePools", ResourceNames = new[] { "storage" } },
            });
            return provider;
        }

        /// <summary>
        /// The configurator of the Linux accounts, as UserManagementBuilder pairs them.
        /// </summary>
        private class Configurator : AccountPermissionsConfiguratorBase
        {
            private readonly LinuxAccounts _accounts;
            public Configurator(LinuxAccounts accounts) : base(accounts, accounts) => _accounts = accounts;
            public override void ValidateAction(DtoMemberRole memberRole, MemberActionType action) => _accounts.ValidateAction(memberRole, action);
        }

        private static ResourceIdentity Command(string name) => new ResourceIdentity { ResourceOwnerId = Owner, CommandName = name };

        private static UserIdentity User(string name) => new UserIdentity(string.Empty, "uid-" + name, name, "linux");

        public void Dispose()
        {
            // Pooled SQLite connections keep the file open, so they are cleared before the delete.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(_dbFile);
        }

        [Fact]
        public void Roles_decide_which_commands_a_user_may_run()
        {
            var provider = CreateProvider();
            provider.RegisterUser("admin", "linux", new[] { RoleType.GlobalAdministrator }, null, true, AccessModifiersType.Own);
            provider.RegisterUser("viewer", "linux", new[] { RoleType.ConsoleUser }, null, true, AccessModifiersType.None);
            provider.RegisterUser("nobody", "linux", null, null, true, AccessModifiersType.None);

            // GlobalAdministrator may run the modifying command, ConsoleUser only the reading one,
            // and a user with no roles neither.
            Assert.True(provider.Authorize(User("admin"), Command("CreatePools")));
            Assert.True(provider.Authorize(User("viewer"), Command("GetStoragePools")));
            Assert.False(provider.Authorize(User("viewer"), Command("CreatePools")));
            Assert.False(provider.Authorize(User("nobody"), Command("GetStoragePools")));
            // Commands without a registered rule and users never registered are denied whatever
            // the roles.
            Assert.False(provider.Authorize(User("admin"), Command("UnregisteredCommand")));
            Assert.False(provider.Authorize(User("stranger"), Command("GetStoragePools")));
            Assert.True(provider.Authorize("CylenoService", Command("CreatePools")));
        }

        [Fact]
        public void Group_roles_count_for_members_and_changes_reach_them()
        {
            var provider = CreateProvider();
            var group = provider.CreateGroup("Operators", "storage operators", new[] { RoleType.ConsoleUser }, true);
            provider.RegisterUser("op", "linux", null, new[] { group.Id }, true, AccessModifiersType.None);
            var changes = new List<PermissionsChangeEventArgs>();
            // Subscribed after the user is registered, so only changes from the group edit are
            // recorded.
            provider.PermissionsChanged += changes.Add;

            Assert.False(provider.Authorize(User("op"), Command("CreatePools")));
            // Raising the group's role to GlobalAdministrator gives its member the modifying
            // command and raises one event, for op.
            provider.EditGroup(group.Id, null, null, new[] { RoleType.GlobalAdministrator }, null);

            Assert.True(provider.Authorize(User("op"), Command("CreatePools")));
            Assert.Equal("op", Assert.Single(changes).User.Name);
            // Removing the group takes its roles from op, who has none of its own.
            provider.RemoveGroup(group.Id);
            Assert.False(provider.Authorize(User("op"), Command("GetStoragePools")));
        }

        [Fact]
        public void Validators_refuse_changes_to_members_that_are_not_editable()
        {
            var provider = CreateProvider();
            // Registered as not editable, so the validator throws when the user is removed.
            provider.RegisterUser("root", "linux", new[] { RoleType.GlobalAdministrator }, null, false, AccessModifiersType.NoChangesAllowed);
            // A group created as not editable refuses both edit and removal.
            var group = provider.CreateGroup("Admins", null, new[] { RoleType.GlobalAdministrator }, false);

            Assert.Throws<InvalidOperationException>(() => provider.UnregisterUser(User("root")));
            Assert.Throws<InvalidOperationException>(() => provider.EditGroup(group.Id, "Other", null, null, null));
            Assert.Throws<InvalidOperationException>(() => provider.RemoveGroup(group.Id));
            // "admins" differs from "Admins" only in case and is refused as a duplicate.
            Assert.Throws<ArgumentException>(() => provider.CreateGroup("admins", null, null, true));
            // "vCenter" has no configurator here.
            Assert.Throws<ArgumentException>(() => provider.RegisterUser("x", "vCenter", null, null, true, AccessModifiersType.None));
            // An unknown user makes GetUser throw rather than return null.
            Assert.Throws<NullReferenceException>(() => provider.GetUser(User("stranger")));
        }

        [Fact]
        public void Users_and_groups_are_kept_in_the_persist_storage()
        {
            // The group, the user and the read-back each use a new provider, so only what was
            // saved to the file carries over.
            var group = CreateProvider().CreateGroup("Operators", null, new[] { RoleType.ConsoleUser }, true);
            var first = CreateProvider();
            first.RegisterUser("op", "linux", new[] { RoleType.CylenoService }, new[] { group.Id }, true, AccessModifiersType.None);

            var user = CreateProvider().GetUser(User("op"));

            // The user's own role comes before the one taken from its group.
            Assert.Equal(new[] { RoleType.CylenoService, RoleType.ConsoleUser }, user.AllRoles.Select(p => p.Role));
            Assert.Equal("Operators", Assert.Single(user.Groups).Name);
        }
    }
}
