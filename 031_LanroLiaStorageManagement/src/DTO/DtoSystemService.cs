using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Dependencies is a single string rather than a list, so the consumer must know its format.
    /// AvailableActions is created up front so callers can read its lists without null checks.
    /// </summary>
    public class DtoSystemService : DtoBase
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Human readable display name
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Service dependencies
        /// </summary>
        public string Dependencies { get; set; } = string.Empty;

        /// <summary>
        /// Current state
        /// </summary>
        public DtoSystemServiceStatus Status { get; set; }

        /// <summary>
        /// Load state
        /// </summary>
        public DtoSystemAutostartState Autostart { get; set; }

        /// <summary>
        /// Available actions
        /// </summary>
        public DtoAvailableServiceAction AvailableActions { get; set; } = new DtoAvailableServiceAction();
    }

    /// <summary>
    /// Available maintenance and autostart actions for the service
    /// </summary>
    public class DtoAvailableServiceAction
    {
        /// <summary>
        /// Maintenance actions
        /// </summary>
        public List<DtoServiceAvailableAction> Maintenance { get; set; } = new List<DtoServiceAvailableAction>();

        /// <summary>
        /// Autostart actions
        /// </summary>
        public List<DtoServiceAvailableAction> Autostart { get; set; } = new List<DtoServiceAvailableAction>();
    }

    /// <summary>
    /// Anvailable action describer
    /// </summary>
    public class DtoServiceAvailableAction
    {
        /// <summary>
        /// Action name
        /// </summary>
        public string ActionName { get; set; } = string.Empty;

        /// <summary>
        /// Action is available
        /// </summary>
        public bool Available { get; set; }
    }
}
