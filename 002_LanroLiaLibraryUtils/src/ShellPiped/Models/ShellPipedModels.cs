/*
 * Data contracts for status, progress and error messages, serialized under the lowercase names
 * given in each DataMember. The generic classes let the status result and the progress payload
 * carry any type, such as ShellCustomProgress for progress. Each ModelTyped subclass hides the
 * inherited TYPE constant with its own string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Library.Utils.Models;

namespace LanroLia.Library.Utils.ShellPiped.Models
{
    [DataContract]
    public class ShellCustomProgress : ModelTyped
    {
        /// <summary>
        /// The new modifier hides the base TYPE. A const is bound at compile time, so code that
        /// reads TYPE through ModelTyped gets the base value rather than this one.
        /// </summary>
        public new const string TYPE = "CustomProgress.1.0";

        [DataMember(Name = "percent")]
        public int Percent { get; set; }

        [DataMember(Name = "records")]
        public IEnumerable<string> Records { get; set; }
    }

    [DataContract]
    public class ShellProgressInfo<T> : ModelTyped
    {
        public new const string TYPE = "Progress.1.0";

        [DataMember(Name = "status")]
        public ShellProgressStatus Status { get; set; }

        [DataMember(Name = "progress")]
        public T Progress { get; set; }
    }
    /// <summary>
    /// Has DataContract, so with DataContractSerializer only members with DataMember are written.
    /// </summary>
    [DataContract]
    public class ShellStatusInfoBase : ModelTyped
    {
        public new const string TYPE = "Status.1.0";

        [DataMember(Name = "status")]
        public ShellStatus Status { get; set; }
    }

    [DataContract]
    public class ShellStatusInfo<T> : ShellStatusInfoBase
    {
        [DataMember(Name = "result")]
        public IEnumerable<T> Result { get; set; }
    }

    /// <summary>
    /// The error a script writes as the result of a failed status.
    /// </summary>
    [DataContract]
    public class ShellErrorInfo
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "customData")]
        public string CustomData { get; set; }
    }
}
