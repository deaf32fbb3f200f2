using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SYLERIX;

namespace MiveRel.Service.Client.Common
{
    /// <summary>
    /// Opens connections to the storage service of a node.
    /// </summary>
    public interface IMiveRelClientFactory
    {
        /// <summary>
        /// Connects to the node's service at its Ip (and Port when set) with its Login and Password.
        /// The caller disposes the client. Throws MiveRelClientException when the service refuses.
        /// </summary>
        MiveRelClient CreateClient(MiverelStorageNodeParam node);
    }
}
