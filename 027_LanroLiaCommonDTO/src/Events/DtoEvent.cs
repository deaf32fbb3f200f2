using LanroLia.DTO;

namespace LanroLia.Common.DTO.Events
{
    /// <summary>
    /// Severity of an event log record.
    /// </summary>
    public enum ELogEventSeverity
    {
        Info,
        Information,
        Informational,
        Warning,
        Error
    }

    /// <summary>
    /// One event log record: when, which code, from which source, how severe, and its named
    /// parameters (the message text is built from the parameters named "param...").
    /// </summary>
    public class DtoEvent : DtoBase
    {
        public DateTime DateUtc { get; set; }

        public ulong EventCode { get; set; }

        public DtoEventSourceIdentity SourceIdentity { get; set; }

        public ELogEventSeverity Severity { get; set; }

        public DtoEventMessage Message { get; set; }

        public List<DtoEventParameter> Parameters { get; set; } = new List<DtoEventParameter>();
    }

    /// <summary>
    /// The component that wrote an event.
    /// </summary>
    public class DtoEventSourceIdentity : DtoBase
    {
        public DtoEventSourceIdentity()
        {
        }

        public DtoEventSourceIdentity(string uid, string name)
        {
            Uid = uid;
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// The message template of an event.
    /// </summary>
    public class DtoEventMessage
    {
        public string MessageTemplate { get; set; }
    }

    /// <summary>
    /// A named value of an event.
    /// </summary>
    public class DtoEventParameter
    {
        public DtoEventParameter()
        {
        }

        public DtoEventParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// An event together with who resolved it.
    /// </summary>
    public class DtoEventInfo
    {
        public string Uid { get; set; }

        public DtoEvent Event { get; set; }

        public DtoEventResolveStatus ResolveStatus { get; set; }
    }

    /// <summary>
    /// The caller that resolved an event.
    /// </summary>
    public class DtoEventResolveStatus
    {
        public string CallerUid { get; set; }

        public string CallerName { get; set; }
    }
}
