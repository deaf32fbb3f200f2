using System.Collections.Generic;
using LanroLia.Common.DTO.Events;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Event
{
    /// <summary>
    /// An event of the platform event log together with the node it was logged on.
    /// </summary>
    public class VsaEventLog : DtoEvent
    {
        public string NodeId { get; set; }

        /// <summary>
        /// Copies the event (its parameter list included, as a new list) and stamps it with the node.
        /// </summary>
        public static VsaEventLog CreateInstance(string nodeId, DtoEvent dtoEvent)
        {
            return new VsaEventLog
            {
                Uid = dtoEvent.Uid,
                NodeId = nodeId,
                DateUtc = dtoEvent.DateUtc,
                EventCode = dtoEvent.EventCode,
                SourceIdentity = dtoEvent.SourceIdentity,
                Severity = dtoEvent.Severity,
                Message = dtoEvent.Message,
                Parameters = new List<DtoEventParameter>(dtoEvent.Parameters ?? new List<DtoEventParameter>()),
            };
        }
    }
}
