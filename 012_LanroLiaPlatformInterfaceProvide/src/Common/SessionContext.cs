/*
 * Carries a snapshot of the calling user for event metadata. The identity's id, name and origin
 * system are copied into a new UserContext, role and host are set empty, and a null identity
 * leaves User null.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;
using UserManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class SessionContext
    {
        public SessionContext()
        {
        }

        public SessionContext(IUserIdentity user)
        {
            User = user != null
                ? new UserContext
                {
                    Id = user.Id,
                    Name = user.Name,
                    OriginSystem = user.OriginSystem,
                    Role = string.Empty,
                    HostName = string.Empty
                }
                : null;
        }

        public SessionContext(IUserIdentity user,
            string sessionUid)
        {
            User = user != null
                ? new UserContext
                {
                    Id = user.Id,
                    Name = user.Name,
                    OriginSystem = user.OriginSystem,
                    Role = string.Empty,
                    HostName = string.Empty,
                    SessionUid = sessionUid
                }
                : null;
        }

        /// <summary>
        /// Yields an empty string rather than null when no user is attached.
        /// </summary>
        public string UserId => User?.Id ?? string.Empty;

        public UserContext User { get; set; }

        public RequestContext RequestContext { get; set; }

        /// <summary>
        /// Requires User to be set. With a null identity or the parameterless constructor, reading
        /// this throws NullReferenceException.
        /// </summary>
        public string SessionUid => User.SessionUid;
    }
}
