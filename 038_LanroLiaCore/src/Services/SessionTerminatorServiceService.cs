/*
 * Exposes session removal as a platform service by passing each RemoveSessionsByClaim call, with
 * its claim type and value, straight to the ISessionTerminator given to the constructor.
 */
using LanroLia.Common.Configuration;
using LanroLia.Common.Services;
using LanroLia.Common.SignInManagement;

namespace LanroLia.Core.Services
{
    public class SessionTerminatorServiceService : ISessionTerminatorService, LanroLia.Common.Configuration.IPlatformService
    {
        private readonly ISessionTerminator _sessionTerminator;

        public SessionTerminatorServiceService(ISessionTerminator sessionTerminator)
        {
            _sessionTerminator = sessionTerminator;
        }

        public void RemoveSessionsByClaim(string claimType, string claimValue)
        {
            _sessionTerminator.RemoveSessionsByClaim(claimType, claimValue);
        }
    }

}
