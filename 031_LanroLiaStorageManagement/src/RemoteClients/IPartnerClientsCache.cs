/*
 * Declares retrieval of an IPartnerNodeClient for a node id and a user context.
 */
using RemoteNodeClient;

namespace LanroLia.Storage.Management.RemoteClients
{
    public interface IPartnerClientsCache
    {
        IPartnerNodeClient GetPartnerClientOrCreate(string nodeId, UserContext userContext);
    }
}
