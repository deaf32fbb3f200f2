/*
 * Wraps a network validation result together with the node and transaction it belongs to.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    public class DtoNetworkValidationPreparingResult : DtoTransaction
    {
        /// <summary>
        /// Read-only; only the constructors set it.
        /// </summary>
        public DtoNetworkValidationResult ValidationResult { get; }

        /// <summary>
        /// The parameterless form leaves the node and transaction ids empty and reports a Valid
        /// result.
        /// </summary>
        public DtoNetworkValidationPreparingResult()
        {
            ValidationResult = new DtoNetworkValidationResult { Result = DtoNetworkValidationState.Valid };
        }

        public DtoNetworkValidationPreparingResult(DtoNetworkValidationResult validationResult, string nodeId,
                                                   string transactionId) : base(nodeId, transactionId)
        {
            ValidationResult = validationResult;
        }

        /// <summary>
        /// Delegates to the three-argument constructor with an empty transaction id.
        /// </summary>
        public DtoNetworkValidationPreparingResult(DtoNetworkValidationResult validationResult, string nodeId) : this(
            validationResult, nodeId, string.Empty)
        {
        }

        /// <summary>
        /// Builds a result for a node carrying the given state and message through
        /// DtoNetworkValidationResult.Misconfigured, with an empty transaction id.
        /// </summary>
        public static DtoNetworkValidationPreparingResult Misconfigured(DtoNetworkValidationState validationResult,
                                                                        string message, string nodeId) =>
            new DtoNetworkValidationPreparingResult(
                DtoNetworkValidationResult.Misconfigured(validationResult, message), nodeId);
    }
}
