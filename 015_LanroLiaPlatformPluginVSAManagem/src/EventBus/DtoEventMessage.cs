namespace LanroLia.Platform.Plugin.VSAManagement.DTO.EventBus
{
    /// <summary>
    /// An event put on the event bus from outside: its key, the id of its source and its payload.
    /// </summary>
    public class DtoEventMessage
    {
        public string EventKey { get; set; }

        public string SourceId { get; set; }

        public object Payload { get; set; }
    }
}
