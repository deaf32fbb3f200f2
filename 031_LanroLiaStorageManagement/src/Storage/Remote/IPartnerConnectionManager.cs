using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage.Remote
{
    internal interface IPartnerConnectionManager
    {
        /// <summary>
        /// Gets the tunnel username.
        /// </summary>
        string TunnelUsername { get; }

        /// <summary>
        /// Open the connection to partner.
        /// </summary>
        /// <param name="partnerIp">Partner IP address</param>
        /// <param name="partnerPort">Partner port to which connection forwarded</param>
        /// <param name="localPort">Local partner port through which partner will be connected to local partner HTTP service</param>
        /// <returns>New partner connection or null if partner is unaccessible</returns>
        Connection OpenConnection(string partnerIp, int partnerPort, int localPort);

        /// <summary>
        /// Close the connection to partner.
        /// </summary>
        /// <param name="partnerConnection">Partner connection to close</param>
        void CloseConnection(Connection partnerConnection);

        /// <summary>
        /// Validate connection.
        /// </summary>
        /// <param name="partnerIp">Partner IP address</param>
        /// <param name="partnerConnection">Partner connection to validate</param>
        /// <returns>Is connection valid</returns>
        bool ValidateConnection(string partnerIp, Connection partnerConnection);

        /// <summary>
        /// Get list of the active tunnels
        /// </summary>
        /// <returns>List of the active tunnels</returns>
        List<Connection> GetListTunnels();

        /// <summary>
        /// Get a free port
        /// </summary>
        /// <returns>Free port or null</returns>
        int? GetUnusagePort();
    }
}
