/*
 * Holds one session's id, its owner's user id, its UTC creation time and a lifetime in minutes
 * that is stored and exposed but not checked here.
 */
using System;

namespace LanroLia.Common.Authentication.SessionManagement
{
    public class UserSession
    {
        public readonly string SessionUid;
        public readonly string UserUid;
        public readonly DateTime CreationTime = DateTime.UtcNow;

        private double _sessionTimeInMinutes = 0;

        /// <summary>
        /// The first overload makes a new GUID session id, and the second takes one from the
        /// caller. In both, a null or omitted validTime becomes 0 through GetValueOrDefault.
        /// </summary>
        public UserSession(string userUid, double? validTime = 0)
        {
            SessionUid = Guid.NewGuid().ToString();
            UserUid = userUid;
            _sessionTimeInMinutes = validTime.GetValueOrDefault();
        }

        public UserSession(string sessionUid, string userUid, double? validTime = 0)
        {
            SessionUid = sessionUid;
            UserUid = userUid;
            _sessionTimeInMinutes = validTime.GetValueOrDefault();
        }

        public double ValidTimeInMinutes => _sessionTimeInMinutes;
    }
}
