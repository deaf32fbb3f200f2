using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    /// <summary>
    /// Adds elapsed time, which unlike the estimate is not nullable and is always written.
    /// </summary>
    public class EstimatedTaskProgress : TaskProgress
    {
        [DataMember(Name = "timeElapsed"), JsonConverter(typeof(JsonTimeSpanConverter))]
        public TimeSpan TimeElapsed { get; set; }
    }
}
