/*
 * Carries the success flag, message and status of an operation that returns no value; implicit
 * bool conversion lets callers write if (result).
 */
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// default(OperationResult) has Successfully false, a null Message and EStatus's zero value as
    /// Status.
    /// </summary>
    public struct OperationResult
    {
        public readonly bool Successfully;

        public readonly string Message;

        public readonly EStatus Status;

        public OperationResult(bool successfully, EStatus status, string message = null)
        {
            this.Successfully = successfully;
            this.Message = message;
            this.Status = status;
        }

        /// <summary>
        /// Status is derived here: true gives SUCCESS, false gives ERROR.
        /// </summary>
        public OperationResult(bool successfully, string message = null)
        {
            this.Successfully = successfully;
            this.Message = message;
            this.Status = successfully ? EStatus.SUCCESS : EStatus.ERROR;
        }
        
        public static implicit operator bool(OperationResult result)
        {
            return result.Successfully;
        }
    }
}
