/*
 * Two immutable result structs report an operation's success flag, message and EStatus, and the
 * generic one also carries a value; both convert implicitly to bool so callers can test them
 * directly in an if.
 */
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.DTO
{
    public struct MiverelOperationResult
    {
        public readonly bool Successfully;
        public readonly string Message;
        public readonly EStatus Status;

        public MiverelOperationResult(bool successfully, EStatus status, string message = null)
        {
            Successfully = successfully;
            // A null message becomes an empty string here.
            Message = message ?? string.Empty;
            Status = status;
        }

        /// <summary>
        /// When no status is given it is derived from the flag: true gives EStatus.Successe, false
        /// gives EStatus.Failed.
        /// </summary>
        public MiverelOperationResult(bool successfully, string message = null)
        {
            Successfully = successfully;
            Message = message ?? string.Empty;
            Status = successfully ? EStatus.Successe : EStatus.Failed;
        }

        /// <summary>
        /// Only Successfully decides the bool; a status or message on a true result is ignored by
        /// this conversion.
        /// </summary>
        public static implicit operator bool(MiverelOperationResult result) => result.Successfully;
    }

    public struct MiverelOperationResult<T>
    {
        public readonly bool Successfully;
        public readonly T ResultValue;
        public readonly string Message;
        public readonly EStatus Status;

        public MiverelOperationResult(bool successfully, T resultValue, EStatus status, string message = null)
        {
            Successfully = successfully;
            ResultValue = resultValue;
            Message = message ?? string.Empty;
            Status = status;
        }

        public MiverelOperationResult(bool successfully, T resultValue, string message = null)
        {
            Successfully = successfully;
            ResultValue = resultValue;
            Message = message ?? string.Empty;
            Status = successfully ? EStatus.Successe : EStatus.Failed;
        }

        public static implicit operator bool(MiverelOperationResult<T> result) => result.Successfully;
    }
}
