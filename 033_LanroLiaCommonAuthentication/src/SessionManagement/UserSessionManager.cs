/*
 * Keeps the live user sessions in an in-memory list. Every read and write of the list happens
 * under one lock, so callers on different threads see a consistent list. Sessions leave only
 * through RemoveSession or RemoveUserSessions and do not expire on their own here.
 */
using NLog;
using LanroLia.Common.Log;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Common.Authentication.SessionManagement
{
    public class UserSessionManager : IUserSessionManager
    {
        private readonly object _syncObj = new object();
        private List<UserSession> _usersSessions = new List<UserSession>();
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// No lifetime is passed, so ValidTimeInMinutes of the new session is 0.
        /// </summary>
        public UserSession CreateNewSession(string userId)
        {
            // Сессии созданные в явном виде - бессрочные
            var session = new UserSession(userId);

            lock(_syncObj)
            {
                _usersSessions.Add(session);
            }

            return session;
        }

        public void RemoveSession(string sessionId)
        {
            lock (_syncObj)
            {
                // Only the first session with this id is removed. FindIndex returns -1 when none
                // matches, which the range check skips.
                var temp = _usersSessions.FindIndex(p => p.SessionUid.Equals(sessionId));
                if (temp >= 0 && temp < _usersSessions.Count)
                {
                    _usersSessions.RemoveAt(temp);
                    _logger.Info("User session has been removed [SID:'" + sessionId + "']");
                }
            }
        }

        public void RemoveUserSessions(string userUid)
        {
            lock (_syncObj)
            {
                if (_usersSessions.Count == 0)
                {
                    return;
                }

                // Removes every session of the user in one pass, and logs only when at least one
                // was removed.
                var removedCount = _usersSessions.RemoveAll(p => p.UserUid.Equals(userUid));
                if (removedCount > 0)
                {
                    _logger.Info($"User sessions have been removed [UserID: '{userUid}', Count: {removedCount}]");
                }
            }
        }

        /// <summary>
        /// Returns a new list built under the lock, so callers can iterate it while other threads
        /// change the sessions.
        /// </summary>
        public List<UserSession> FindUserSessions(string userUid)
        {
            lock (_syncObj)
            {
                return _usersSessions.Where(p => p.UserUid.Equals(userUid)).ToList();
            }
        }

        /// <summary>
        /// A null or empty id returns null without taking the lock, and so does an id that matches
        /// no session.
        /// </summary>
        public UserSession FindSession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }

            lock(_syncObj)
            {
                var temp = _usersSessions.FirstOrDefault(p => p.SessionUid.Equals(sessionId));
                return temp;
            }
        }

        /// <summary>
        /// True only when one single session has both this session id and this user id. A session
        /// id that belongs to a different user fails.
        /// </summary>
        public bool ValidateSession(string sessionId, string userId)
        {
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(userId))
            {
                return false;
            }

            lock(_syncObj)
            {
                var temp = _usersSessions.Any(p => p.SessionUid.Equals(sessionId) && p.UserUid.Equals(userId));
                return temp;
            }
        }
    }
}
