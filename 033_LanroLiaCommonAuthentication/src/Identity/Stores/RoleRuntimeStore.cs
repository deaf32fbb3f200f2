/*
 * Keeps roles in a thread-safe dictionary owned by this store instance, so they exist only as long
 * as the store does. Create, update and delete act on the dictionary through the role's Uid, while
 * the name accessors read and write the role object itself. The normalized name is never stored;
 * it is recomputed as the upper-cased Name, and lookup by name scans every role with a
 * case-insensitive compare.
 */
using Microsoft.AspNetCore.Identity;
using LanroLia.Common.Authentication.DTO;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanroLia.Common.Authentication.Identity.Stores
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// In-memory role store keyed by DtoUserRole.Uid, the role counterpart of <see cref="UserRuntimeStore"/>;
    /// the normalized name is the upper-case name.
    /// </summary>
    public class RoleRuntimeStore : IRoleStore<DtoUserRole>
    {
        /// <summary>
        /// Keyed by Uid; ConcurrentDictionary lets concurrent calls add, replace and remove entries
        /// without extra locking.
        /// </summary>
        private ConcurrentDictionary<string, DtoUserRole> _roles = new ConcurrentDictionary<string, DtoUserRole>();

        public void Dispose()
        {
        }

        public Task<IdentityResult> CreateAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            // TryAdd rejects a second role with an Uid already stored and reports a failed result
            // instead of throwing; two roles with different Uids but the same Name are both
            // accepted.
            return Task.FromResult(_roles.TryAdd(role.Uid, role)
                ? IdentityResult.Success
                : IdentityResult.Failed(new IdentityError { Description = $"Role already added. [Name = '{role.Name}']" }));
        }

        public Task<IdentityResult> UpdateAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The indexer inserts or replaces, so updating a role whose Uid is not yet stored adds
            // it.
            _roles[(role ?? throw new ArgumentNullException(nameof(role))).Uid] = role;
            return Task.FromResult(IdentityResult.Success);
        }

        public Task<IdentityResult> DeleteAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A role that is not stored is ignored; the result is Success either way.
            _roles.TryRemove((role ?? throw new ArgumentNullException(nameof(role))).Uid, out var _);
            return Task.FromResult(IdentityResult.Success);
        }

        public Task<string> GetRoleIdAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            return Task.FromResult(role.Uid);
        }

        public Task<string> GetRoleNameAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            return Task.FromResult(role.Name);
        }

        public Task SetRoleNameAsync(DtoUserRole role, string roleName, CancellationToken cancellationToken)
        {
            role.Name = roleName;
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedRoleNameAsync(DtoUserRole role, CancellationToken cancellationToken)
        {
            // Derived from Name on each call, e.g. "Admins" gives "ADMINS"; a null Name gives
            // null.
            return Task.FromResult(role.Name?.ToUpperInvariant());
        }

        public Task SetNormalizedRoleNameAsync(DtoUserRole role, string normalizedName, CancellationToken cancellationToken)
        {
            // Nothing is kept, since GetNormalizedRoleNameAsync derives the value from Name each
            // time.
            return Task.CompletedTask;
        }

        public Task<DtoUserRole> FindByIdAsync(string roleId, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _roles.TryGetValue(roleId ?? throw new ArgumentNullException(nameof(roleId)), out var role);
            return Task.FromResult(role);
        }

        public Task<DtoUserRole> FindByNameAsync(string normalizedRoleName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Linear scan comparing Name case-insensitively; the first match wins, and null is
            // returned when none matches.
            return Task.FromResult(_roles.Values.FirstOrDefault(p => string.Compare(p.Name, normalizedRoleName, true) == 0));
        }
    }
}
