/*
 * Lists filesystem profiles; both DataContract and Newtonsoft's StringEnumConverter use the
 * EnumMember values, so JSON carries standard, backupRepository or nvmeof instead of names or
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.Storage.Models
{
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FileSystemSetting
    {
        [EnumMember(Value = "standard")]
        Standard,
        [EnumMember(Value = "backupRepository")]
        BackupRepository,
        [EnumMember(Value = "nvmeof")]
        NVMeoF
    }
}
