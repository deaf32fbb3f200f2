namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// A failed result made through Fail or the three-argument constructor carries default(T) as
    /// its value. Check Successfully, or use the bool conversion, before reading ResultValue.
    /// </summary>
    public struct OperationResult<T, S>
    {
        public readonly bool Successfully;
        public readonly T ResultValue;
        public readonly S Status;
        public readonly string Message;

        public OperationResult(bool successfully, T resultValue, S status, string message)
        {
            Successfully = successfully;
            ResultValue = resultValue;
            Message = message;
            Status = status;
        }

        /// <summary>
        /// ResultValue becomes default(T), which is null for reference types and zero for numbers.
        /// </summary>
        public OperationResult(bool successfully, S status, string message)
        {
            Successfully = successfully;
            ResultValue = default;
            Message = message;
            Status = status;
        }

        /// <summary>
        /// This lets a result be tested directly in an if, for example if (result) { ... }.
        /// </summary>
        public static implicit operator bool(DTO.OperationResult<T, S> result) => result.Successfully;

        /// <summary>
        /// Message is stored as passed and is not replaced when null, unlike
        /// MiverelOperationResult, which turns null into an empty string.
        /// </summary>
        public static OperationResult<T, S> Fail(S status, string message) => new OperationResult<T, S>(false, status, message);
    }
}
