/*
 * Base body for a transaction id and the node it runs on.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoTransaction.
/// </summary>
[DataContract, Serializable]
public class Transaction
{
    /// <summary>
    /// Transaction id, kept as a string.
    /// </summary>
    [DataMember(Name = "transactionId")]
    public string TransactionId { get; set; }

    /// <summary>
    /// Node the transaction belongs to.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
