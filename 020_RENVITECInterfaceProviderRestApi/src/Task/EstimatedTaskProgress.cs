/*
 * Extends task progress with the current stage, elapsed time and the names of stages still
 * pending.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class EstimatedTaskProgress : TaskProgress
    {
        [DataMember(Name = "stage")]
        public string Stage { get; set; }

        [DataMember(Name = "elapsed")]
        public TimeSpan Elapsed { get; set; }

        [DataMember(Name = "pendingStages")]
        public IEnumerable<string> PendingStages { get; set; }

        /// <summary>
        /// Elapsed and TimeElapsed are separate members. Only timeElapsed goes through
        /// JsonTimeSpanConverter, so the two may serialize in different formats.
        /// </summary>
        [DataMember(Name = "timeElapsed"), JsonConverter(typeof(JsonTimeSpanConverter))]
        public TimeSpan TimeElapsed { get; set; }
    }
}
