/*
 * Carries an immutable success flag, a typed result value, a message and a status together out of
 * an operation; the struct converts implicitly to bool, so a caller can test it directly in an if
 * before reading ResultValue.
 */
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.DTO
{
    public struct OperationResult<T>
    {
        public readonly bool Successfully;
        
        public readonly T ResultValue;

        public readonly string Message;

        public readonly EStatus Status;

        public OperationResult(bool successfully, T resultValue, EStatus status, string message = null)
        {
            this.Successfully = successfully;
            this.ResultValue = resultValue;
            this.Message = message;
            this.Status = status;
        }

        /// <summary>
        /// Status is derived from the flag here: true gives SUCCESS, false gives ERROR.
        /// </summary>
        public OperationResult(bool successfully, T resultValue, string message = null)
        {
            this.Successfully = successfully;
            this.ResultValue = resultValue;
            this.Message = message;
            this.Status = successfully ? EStatus.SUCCESS : EStatus.ERROR;
        }

        public static implicit operator bool(OperationResult<T> result)
        {
            return result.Successfully;
        }
    }
}
