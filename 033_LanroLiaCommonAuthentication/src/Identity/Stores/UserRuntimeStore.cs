/*
 * Keeps users in process memory for ASP.NET Core Identity, keyed by DtoUser.Id in a
 * ConcurrentDictionary, so the contents exist only while the process runs. The implemented
 * Identity methods finish synchronously, returning completed tasks after checking the cancellation
 * token and null arguments. RegisterUser and UpdateUser hash plain passwords with the shared
 * PasswordHasher. CreateAsync, UpdateAsync and the setters take users or hashes that are already
 * built. Name lookups go by DtoUser.Name, the same property RegisterUser fills.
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

    public class UserRuntimeStore : IPlatformUserStore
    {
        /// <summary>
        /// Holds the user objects themselves, not copies. An instance returned by FindByIdAsync is
        /// the stored one, so changes made to it are seen by later lookups.
        /// </summary>
        private ConcurrentDictionary<string, DtoUser> _users = new ConcurrentDictionary<string, DtoUser>();

        /// <summary>
        /// One hasher serves RegisterUser and UpdateUser; the string it returns is what
        /// PasswordHash holds.
        /// </summary>
        private PasswordHasher<DtoUser> _pwdHasher = new PasswordHasher<DtoUser>();

        public UserRuntimeStore()
        {
        }

        public void Dispose()
        {
        }

        public async Task<IdentityResult> CreateAsync(DtoUser user, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // A duplicate Id throws ArgumentException instead of returning a failed
            // IdentityResult; the existing entry is kept.
            if(!_users.TryAdd(user.Id, user))
            {
                throw new ArgumentException($"User already added. [UserName = '{user.UserName}', Id = '{user.Id}']");
            }
            return await Task.FromResult(IdentityResult.Success);
        }

        public async Task<IdentityResult> DeleteAsync(DtoUser user, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Success is returned even when no entry had this Id.
            _users.TryRemove(user.Id, out var _);
            return await Task.FromResult(IdentityResult.Success);
        }

        public Task<DtoUser> FindByIdAsync(string userId, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }
            // A null id is rejected above with ArgumentNullException, so only the empty string
            // reaches this check.
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException("Not a valid GUID id", nameof(userId));
            }

            // Keys are matched with the default ordinal string comparison; an unknown id yields a
            // null user, not an exception.
            if(!_users.TryGetValue(userId, out var user))
            {
                return Task.FromResult<DtoUser>(null);
            }

            return Task.FromResult(user);
        }

        public async Task<DtoUser> FindByNameAsync(string userName, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Null and empty names both throw ArgumentNullException.
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException(nameof(userName));
            }

            // Linear scan matching Name, not UserName or NormalizedUserName, ignoring case, so a
            // stored "Admin" is found by "admin". If names differ only by case, whichever the
            // enumeration reaches first wins.
            var user = await Task.FromResult(_users?.Values?.FirstOrDefault(p=> string.Compare(p.Name, userName, true) == 0));

            return user;
        }

        public Task<string> GetNormalizedUserNameAsync(DtoUser user, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public async Task<string> GetPasswordHashAsync(DtoUser user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if(user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // May be null for a user added through CreateAsync without a hash.
            return await Task.FromResult(user.PasswordHash);
        }

        public async Task<string> GetUserIdAsync(DtoUser user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if(user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            return await Task.FromResult<string>(user.Id.ToString());
        }

        public async Task<string> GetUserNameAsync(DtoUser user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if(user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Returns Name, the property the name lookup matches, not UserName.
            return await Task.FromResult<string>(user.Name);
        }

        public Task<bool> HasPasswordAsync(DtoUser user, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task SetNormalizedUserNameAsync(DtoUser user, string normalizedName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if(user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Written only to the user object. For a stored user this is the same instance as in
            // the dictionary, so no UpdateAsync is needed to see it.
            user.NormalizedUserName = normalizedName
                ?? throw new ArgumentNullException(nameof(normalizedName));
            return Task.CompletedTask;
        }

        public Task SetPasswordHashAsync(DtoUser user, string passwordHash, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            user.PasswordHash = passwordHash 
                ?? throw new ArgumentNullException(nameof(passwordHash));
            return Task.CompletedTask;
        }

        public Task SetUserNameAsync(DtoUser user, string userName, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
        
        public async Task<IdentityResult> UpdateAsync(DtoUser user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // The indexer adds a missing entry or replaces an existing one. If the object's Id was
            // changed after it was stored, the entry under the old key remains.
            _users[user.Id] = user;

            return await Task.FromResult(IdentityResult.Success);
        }

        /// <summary>
        /// Each read copies the current values into a new list, so a query built from it does not
        /// see later additions or removals.
        /// </summary>
        public IQueryable<DtoUser> Users => new System.Collections.Generic.List<DtoUser>(_users.Values).AsQueryable();

        public UserRuntimeStore BindUser(string userName, string password)
        {
            // The RegisterUser result is discarded, and this store is returned so several users
            // can be bound in one chain.
            RegisterUser(userName, password);

            return this;
        }

        /// <summary>
        /// Adds a new user to the store.
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="password">the password</param>
        /// <param name="id">override user id</param>
        /// <returns>null if failed to add new user.</returns>
        public virtual DtoUser RegisterUser(string userName, string password, string id = null)
        {
            var newUser = new DtoUser() { Name = userName };
            if (id != null)
            {
                // Without an override the constructor's fresh GUID is kept, so two registrations
                // with the same name create two separate users.
                newUser.Id = id;
            }
            newUser.PasswordHash = _pwdHasher.HashPassword(newUser, password);

            // The hash is computed before insertion. When the Id is already present, null is
            // returned and the existing user is left unchanged.
            if(!_users.TryAdd(newUser.Id, newUser))
            {
                return null;
            }

            return newUser;
        }

        /// <summary>
        /// Updates an existing user in the store.
        /// </summary>
        /// <param name="id">user id</param>
        /// <param name="newUserName">new user name</param>
        /// <param name="newPassword">new password</param>
        /// <returns>null if the user was not found.</returns>
        public virtual DtoUser UpdateUser(string id, string newUserName, string newPassword)
        {
            // A missing id returns null; ConcurrentDictionary throws ArgumentNullException for a
            // null id.
            if(!_users.TryGetValue(id, out var updatedUser))
            {
                return null;
            }
            // The stored instance is changed in place, so no re-insert is needed. Name uniqueness
            // is not checked.
            updatedUser.Name = newUserName;
            updatedUser.PasswordHash = _pwdHasher.HashPassword(updatedUser, newPassword);

            return updatedUser;
        }
    }
}
