namespace MiveRel.Service.Client.Common
{
    /// <summary>
    /// A failure reported by the storage service: Message is the service's error text and
    /// Description its extended description.
    /// </summary>
    public class MiveRelClientException : Exception
    {
        public MiveRelClientException(string message, string description, Exception innerException)
            : base(message, innerException)
        {
            Description = description;
        }

        public string Description { get; }
    }
}
