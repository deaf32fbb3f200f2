namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Event {
    /// <summary>
    /// Have common parameters keys which we send\recieve from Event Manager
    /// </summary>
    public abstract class EventParametersKeys
    {
        /// <summary>
        /// Name of the node in the output of the command
        /// </summary>
        public const string NodeName = "node_name";
        /// <summary>
        /// Id of the node where event was triggered
        /// </summary>
        public const string NodeId = "node_id";
        /// <summary>
        /// Id of the source type
        /// </summary>
        public const string EventSourceType = "SourceType";
    }
}

namespace LanroLia.Platform.Plugin.VSAManagement.DTO {
    /// <summary>
    /// Have common parameters keys which we send\recieve from Event Manager that are also needed to be injected as arguments in remote commands
    /// </summary>
    public class EventNamedParametersKeys
    {
        // SourceType is also in Event named parameters
        public const string EventSourceType = "SourceType";
    }
    /// <summary>
    /// Values of the event source type
    /// </summary>
    public class EventSourceTypeValues
    {
        /// <summary>
        /// Values for the SourceType parameter key; matching is by exact string, so case matters.
        /// </summary>
        public const string Appliance = "Appliance";
        public const string Storage = "Storage";
        public const string Network = "Network";
    }
}
