/*
 * Adds a network validation result to the node and transaction IDs held by DtoTransaction. The
 * factory and the shorter constructor both end in the full constructor, with the transaction ID
 * set to an empty string.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;

public class DtoNetworkValidationPreparingResult : DtoTransaction
{
    public DtoNetworkValidationResult ValidationResult { get; set; }

    /// <summary>
    /// Leaves ValidationResult, NodeId and TransactionId all null.
    /// </summary>
    public DtoNetworkValidationPreparingResult()
    {
    }

    public DtoNetworkValidationPreparingResult(DtoNetworkValidationResult validationResult, string nodeId, string transactionId) : base(nodeId, transactionId)
    {
        ValidationResult = validationResult;
    }

    /// <summary>
    /// Uses an empty transaction ID rather than null.
    /// </summary>
    public DtoNetworkValidationPreparingResult(DtoNetworkValidationResult validationResult, string nodeId) : this(validationResult, nodeId, string.Empty)
    {
    }
    
    /// <summary>
    /// Builds the inner result through DtoNetworkValidationResult.Misconfigured, so the transaction
    /// ID is empty here too.
    /// </summary>
    public static DtoNetworkValidationPreparingResult Misconfigured(DtoNetworkValidationState validationResult, string message, string nodeId)
    {
        return new DtoNetworkValidationPreparingResult(DtoNetworkValidationResult.Misconfigured(validationResult, message), nodeId);
    }
}
