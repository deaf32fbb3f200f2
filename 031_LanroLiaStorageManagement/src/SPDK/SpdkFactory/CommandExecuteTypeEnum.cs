/*
 * Selects how SPDK commands are executed; under DataContract the values serialize as ssh, local
 * and http, with explicit numbers 0 to 2.
 */
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.SPDK.SpdkFactory
{
    [DataContract]
    public enum CommandExecuteTypeEnum
    {
        [EnumMember(Value = "ssh")]
        Ssh = 0,
        [EnumMember(Value = "local")]
        Local = 1,
        [EnumMember(Value = "http")]
        Http = 2
    }
}
