using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    /// <summary>
    /// Serialized as the member name except where EnumMember sets a value. Renaming a member
    /// changes the JSON.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EDataSamplingRange
    {
        /// <summary>
        /// Members have no explicit numbers, so reordering them changes their numeric values.
        /// </summary>
        SamplingNone,
        SamplingMinute,
        //
        // Summary:
        //     Samples every hour of the month.
        [System.Runtime.Serialization.EnumMember(Value = "samplingHour")]
        SamplingHour,
        //
        // Summary:
        //     Samples every day of the month.
        SamplingDay,
        //
        // Summary:
        //     Samples every month of the year.
        SamplingMonth,
        //
        // Summary:
        //     Samples every second of the month.
        SamplingSecond
    }
}
