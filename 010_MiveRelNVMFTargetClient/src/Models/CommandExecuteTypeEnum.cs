using System.Runtime.Serialization;

namespace Spdk.Client.Models
{
    /// <summary>
    /// The command executor type.
    /// </summary>
    [DataContract]
    public enum CommandExecuteTypeEnum
    {
        /// <summary>
        /// The EnumMember values are the serialized names, so renaming them changes the wire
        /// format.
        /// </summary>
        [EnumMember(Value = "ssh")]
        Ssh,

        [EnumMember(Value = "local")]
        Local
    }
}
