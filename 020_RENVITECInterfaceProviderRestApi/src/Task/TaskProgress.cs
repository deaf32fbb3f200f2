/*
 * Progress snapshot for a task: percentage complete, current operation and an optional time
 * estimate.
 */
using LanroLia.Common.Data.Model;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class TaskProgress : ModelObject
    {
        /// <summary>
        /// Unsigned here. TaskPlainModel casts it to int.
        /// </summary>
        [DataMember(Name = "percent_complete")]
        public uint PercentComplete { get; set; }

        [DataMember(Name = "current_operation")]
        public string CurrentOperation { get; set; }

        /// <summary>
        /// EmitDefaultValue false omits timeEstimated when it is null.
        /// </summary>
        [DataMember(Name = "timeEstimated", EmitDefaultValue = false), JsonConverter(typeof(JsonTimeSpanConverter))]
        public TimeSpan? TimeEstimated { get; set; }
    }
}
