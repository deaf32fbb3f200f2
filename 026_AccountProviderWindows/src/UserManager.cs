/*
 * Keeps the user list in memory behind one lock, so adds, lookups, replacements and removals never
 * interleave. Reads return copies or single items, never the live list. Every lookup matches Id by
 * exact ordinal string comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AccountProvider.Windows
{
    internal class UserManager
    {
        volatile List<User> _users = new();
        readonly object _usersLock = new();

        public UserManager()
        {
        }

        public void AddUserData(User user)
        {
            lock (_usersLock)
            {
                // A duplicate Id is refused with an exception rather than a return value.
                if (_users.Any(p=> p.Id.Equals(user.Id)))
                    throw new ArgumentException($"User already added. [UserName = '{user.UserName}', Id = '{user.Id}']");

                _users.Add(user);
            }
        }

        public List<User> GetUsersData()
        {
            // Returns a copy so callers can enumerate it while other threads change the list.
            lock (_usersLock)
                return _users.ToList();
        }

        public User GetUserDataByUserId(string userUid)
        {
            lock (_usersLock)
            {
                var user = _users.Where(user => user.Id.Equals(userUid))?.FirstOrDefault();
                return user;
            }
        }

        public void RemoveUserData(string userUid)
        {
            lock (_usersLock)
            {
                var index = _users.FindIndex(p => p.Id.Equals(userUid));

                // FindIndex gives -1 when the Id is absent, so an unknown Id leaves the list
                // unchanged.
                if (index >= 0 && index < _users.Count)
                    _users.RemoveAt(index);
            }
        }

        public void UpdateUserData(User user)
        {
            lock (_usersLock)
            {
                var index = _users.FindIndex(p=> p.Id.Equals(user.Id));
            
                // Puts the new object at the old position. An Id not yet present is not added.
                if (index >= 0 && index < _users.Count)
                    _users[index] = user; 
            }
        }
    }
}
