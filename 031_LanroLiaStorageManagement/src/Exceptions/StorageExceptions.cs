namespace LanroLia.Storage.Management.Exceptions
{
    /// <summary>
    /// Reason codes of a refused storage operation.
    /// </summary>
    public enum ResultCode
    {
        WRONG_CONFIGURATION
    }

    /// <summary>
    /// A storage operation refused in the present state, with the reason code the caller reports.
    /// </summary>
    public class OperationStatusException : Exception
    {
        public int Code { get; }

        public OperationStatusException(string message, int code) : base(message)
        {
            Code = code;
        }

        public OperationStatusException(string message, ResultCode code) : this(message, (int)code)
        {
        }
    }

    /// <summary>
    /// An argument of a storage operation that is missing or not valid.
    /// </summary>
    public class InvalidArgumentException : ArgumentException
    {
        public InvalidArgumentException(string message) : base(message)
        {
        }
    }
}
