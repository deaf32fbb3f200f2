/*
 * Base carrying a transaction id and a node id, both empty strings unless supplied through the
 * two-argument constructor or the setters.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    public class DtoTransaction
    {
        public DtoTransaction() { }

        /// <summary>
        /// Takes the node id first and the transaction id second.
        /// </summary>
        public DtoTransaction(string nodeId, string transactionId)
        {
            TransactionId = transactionId;
            NodeId = nodeId;
        }

        public string TransactionId { get; set; } = string.Empty;
        public string NodeId{ get; set; } = string.Empty;
    }
}
