/*
 * Platform service contract for removing sessions that match a claim type and value.
 */
using LanroLia.Common.Configuration;

namespace LanroLia.Common.Services;

public interface ISessionTerminatorService : IPlatformService
{
    void RemoveSessionsByClaim(string claimType, string claimValue);
}
