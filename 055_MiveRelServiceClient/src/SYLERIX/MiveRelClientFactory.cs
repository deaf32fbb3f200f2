/*
 * Turns a node's connection parameters into an opened client.
 */
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using sylerix;

namespace MiveRel.Service.Client.SYLERIX
{
    /// <summary>
    /// Connects through the native storage service API (sylerix.Server).
    /// </summary>
    public class MiveRelClientFactory : IMiveRelClientFactory
    {
        public MiveRelClient CreateClient(MiverelStorageNodeParam node)
        {
            // A Port of 0 or less leaves the bare Ip; Ip "host" with Port 3261 gives "host:3261".
            var address = node.Port > 0 ? $"{node.Ip}:{node.Port}" : node.Ip;
            // Connecting through Call turns a refusal into MiveRelClientException.
            return new MiveRelClient(node, MiveRelClient.Call(() => new Server(address, node.Login, node.Password)));
        }
    }
}
