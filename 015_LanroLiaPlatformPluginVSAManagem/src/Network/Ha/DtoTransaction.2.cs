/*
 * Holds a node ID and a transaction ID, both plain settable strings.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;

public class DtoTransaction
{
    public string TransactionId { get; set; }
    public string NodeId { get; set; }

    public DtoTransaction()
    {
    }

    /// <summary>
    /// The node ID comes first here, even though TransactionId is declared first.
    /// </summary>
    public DtoTransaction(string nodeId, string transactionId)
    {
        TransactionId = transactionId;
        NodeId = nodeId;
    }
}
