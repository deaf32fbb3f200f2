/*
 * Session registry contract: create a session for a user id, find or remove sessions singly or per
 * user, and validate a session id against a user id.
 */
using LanroLia.Common.Authentication;

using System.Collections.Generic;

namespace LanroLia.Common.Authentication.SessionManagement
{
    public interface IUserSessionManager
    {
        UserSession CreateNewSession(string userId);
        void RemoveSession(string sessionId);
        void RemoveUserSessions(string userUid);
        List<UserSession> FindUserSessions(string userUid);
        UserSession FindSession(string sessionId);
        bool ValidateSession(string sessionId, string userId);
    }
}
