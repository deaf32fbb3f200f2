/*
 * Declares asynchronous retrieval of a service UserContext, the same type that
 * IPartnerClientsCache.GetPartnerClientOrCreate takes.
 */
using RemoteNodeClient;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.Remote
{
    public interface IPartnerServiceUserProvider
    {
        Task<UserContext> GetServiceUserAsync();
    }
}
