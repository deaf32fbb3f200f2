/*
 * Declares a source of partner node clients, keyed by node id and user context.
 */
using RemoteNodeClient;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;

internal interface IPartnerClientsCache
{
    IPartnerNodeClient GetPartnerClientOrCreate(string nodeId, UserContext userContext);
}
